// Jobs, the mission board, side quests and the treasure island, run as the player does them: the
// quest icons, the quest window's answers, the map's trips, the island's buttons.
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestTests : PortGame
{
    /// <summary>
    /// Returns the treasure island's quest window while an island instance exists, otherwise the
    /// mission UI's. This lets Reply answer dialogs in both scenes.
    /// </summary>
    protected static Window_Quest Quest()
    {
        return TreasureIsland.instance ? TreasureIsland.instance.windowQuest : Mission_UI.Instance().windowQuest;
    }

    // The answer to the quest window (OK, Yes, No) and the window's text before it.
    protected static string Reply(string button)
    {
        Window_Quest w = Quest();
        // A reply to a hidden window fails the test here instead of clicking a button nobody sees.
        Assert.True(w.gameObject.activeSelf);
        // The text is read before the click, so the returned text is the one the answer was given
        // to.
        string text = Flat(w.text);
        Click(w, button);
        return text;
    }

    // A dialog's text up to its first blank (the town, the reward).
    protected static string Opening(string key)
    {
        // Keeps only the text before the first '{'. For example, "Bring rum to {0}" gives "Bring
        // rum to ", and a text without braces is returned whole.
        return Trl.Get(key).Split('{')[0];
    }

    [Fact]
    public void A_job_is_checked_on_arrival_and_the_board_makes_missions_started_from_the_map()
    {
        // Quests are offered only once Player.task is set to towns. The later test shows no icon
        // at 103 before that.
        SailTo(201);
        Player.task = (int)eTask.towns;
        SideQuestsManager.LoadFromSaveString("1,51,0");
        SailTo(101);
        // Arriving at town 101 also fills the mission board, which the end of this test uses.
        Assert.True(Player.GetMissionsNum() > 0);
        Click(GameObject.Find("IngameUI/Quest0"));
        // Yes accepts the quest and returns the start dialog. OK then closes the follow-up,
        // leaving a side-quest job that points at area 102.
        Assert.StartsWith(Opening("tQ52_StartDialog"), Reply("Yes"));
        Reply("OK");
        Assert.Equal(eJob.sideQuest, Player.job.GetJobType());
        Assert.Equal(102, Player.job.GetArea());

        int gold = Player.GetGold();
        // Arriving in the job's area settles it: the job ends, 200 gold is paid, and the finished
        // dialog's first blank reads "Coro".
        SailTo(102);
        Assert.False(Player.job.Has());
        Assert.Equal(gold + 200, Player.GetGold());
        Assert.StartsWith(Opening("tQ52_FinishedDialog") + "Coro", Reply("OK"));

        // Range(201, 52) covers areas 201 to 252. The first area with a board mission is sailed
        // to, and within 10 frames a ship not of the player's party has spawned there.
        int area = Enumerable.Range(201, 52).First(Player.HasMissionInArea);
        SailTo(area);
        Engine.Run(10);
        Assert.Contains(ShipsManager.GetAllShips(), s => s.party != eParty.player);
        Assert.Empty(errors);
    }

    [Fact]
    public void A_side_quest_is_offered_in_its_town_solved_with_its_rewards_and_kept_across_a_save()
    {
        SailTo(201);
        Player.task = (int)eTask.towns;
        SideQuestsManager.LoadFromSaveString("1,52,0");
        SailTo(102);
        // Accepting costs 50 gold, from 1000 to 950.
        Player.SetGold(1000);
        Click(GameObject.Find("IngameUI/Quest0"));
        Assert.StartsWith(Opening("tQ53_StartDialog") + "Willemstad", Reply("Yes"));
        Assert.Equal(950, Player.GetGold());
        Reply("OK");
        Manifest ship = ShipControl.GetShip().manifest;
        // Tops rum up to exactly 10. With 3 aboard, 7 are added.
        ship.hold.Add(eCargo.rum, 10 - ship.hold.GetCount(eCargo.rum));
        int skill = Player.GetSkillPoints();

        // Delivering at 103 takes all the rum, pays 400 (950 to 1350) and one skill point, and
        // ends the job.
        SailTo(103);
        Assert.StartsWith(Opening("tQ53_FinishedDialog") + "Willemstad", Reply("OK"));
        Assert.Equal(0, ship.hold.GetCount(eCargo.rum));
        Assert.Equal(1350, Player.GetGold());
        Assert.Equal(skill + 1, Player.GetSkillPoints());
        Assert.False(Player.job.Has());

        // After quitting and restarting, the save string starts "1,53," instead of the loaded
        // "1,52,", and the gold is kept.
        Engine.Quit();
        Restart();
        SailTo(201);
        Assert.StartsWith("1,53,", SideQuestsManager.GetSaveString());
        Assert.Equal(1350, Player.GetGold());
        Assert.Empty(errors);
    }

    // The island's buttons: a turn, then the walk.
    static void Walk(IslandSailor sailor, Vector3 dir)
    {
        // The direction picks the button: positive z is North, negative z is South, otherwise
        // positive x is East and the rest is West. Vector3.left gives West. The 640 frames let one
        // walk finish.
        Click(GameObject.Find("TreasureIsland/UI/" + (dir.z > 0 ? "North" : dir.z < 0 ? "South" : dir.x > 0 ? "East" : "West")));
        Click(GameObject.Find("TreasureIsland/UI/Go"));
        Engine.Run(16 * 40);
    }

    [Fact]
    public void The_treasure_is_found_by_following_the_map_on_the_island()
    {
        SailTo(201);
        Player.task = (int)eTask.skill;
        Player.maxMap = 1;
        SideQuestsManager.LoadFromSaveString("1,57,0");
        SailTo(110);
        Click(GameObject.Find("IngameUI/Quest0"));
        Reply("Yes");
        Reply("OK");
        Click(ShipControl.Instance().showMapButton);
        Click(Map.GetLocation(1004).gameObject);
        // Waits up to 200 frames for the island scene, then 10 more before its opening map dialog
        // is answered.
        for (int i = 0; i < 200 && !TreasureIsland.instance; i++)
            Engine.Frame();
        Engine.Run(10);
        IslandSailor sailor = Object.FindObjectsOfType<IslandSailor>()[0];
        string map = Reply("OK");
        string[] names = { "north", "east", "south", "west" };
        Vector3[] dirs = { Vector3.forward, Vector3.right, Vector3.back, Vector3.left };
        // Each comma-separated part of the map text that ends in " north", " east", " south" or "
        // west" walks one step that way, in the map's order.
        foreach (string line in map.Split(','))
            for (int d = 0; d < 4; d++)
                if (line.EndsWith(" " + names[d]))
                    Walk(sailor, dirs[d]);
        int gold = Player.GetGold();
        // Digging at the map's end pays 1500. The loop then waits up to 200 frames for the island
        // to close, and the player is back in area 1004 with a ship.
        Click(GameObject.Find("TreasureIsland/UI/Dig"));
        Assert.StartsWith(Opening("tQ58_FinishedDialog"), Reply("OK"));
        Assert.Equal(gold + 1500, Player.GetGold());
        for (int i = 0; i < 200 && TreasureIsland.instance; i++)
            Engine.Frame();
        Settle();
        Assert.Equal(1004, Player.area);
        Assert.True(ShipControl.GetShip());
        Assert.Empty(errors);
    }

    [Fact]
    public void A_quest_waits_for_its_task_is_taken_from_its_giver_and_fails_short_or_at_a_wrong_port()
    {
        SailTo(201);
        SideQuestsManager.LoadFromSaveString("1,52,0");
        SailTo(103);
        // Before the towns task no quest icon shows, even at 103.
        Assert.False(GameObject.Find("IngameUI/Quest0"));
        Player.task = (int)eTask.towns;
        SailTo(101);
        Player.SetGold(100);
        Click(GameObject.Find("IngameUI/Quest0"));
        // At 101 the icon gives only the OtherTownRecall text naming "Coro", with no job and no
        // charge.
        Assert.Equal(Trl.GetFormat("tQ53_OtherTownRecall", "Coro"), Reply("OK"));
        Assert.False(Player.job.Has());
        Assert.Equal(100, Player.GetGold());

        SailTo(102);
        Player.SetGold(100);
        Click(GameObject.Find("IngameUI/Quest0"));
        Reply("Yes");
        Reply("OK");
        // With the rum cleared, arrival at 103 fails the quest for missing cargo. No job is left
        // and the 50 paid is not returned.
        ShipControl.GetShip().manifest.hold.ClearCargo(eCargo.rum);
        SailTo(103);
        Assert.StartsWith(Opening("tQ53_FailedDialogNoCargo") + "Willemstad", Reply("OK"));
        Assert.False(Player.job.Has());
        Assert.Equal(50, Player.GetGold());

        SailTo(102);
        Click(GameObject.Find("IngameUI/Quest0"));
        Reply("Yes");
        Reply("OK");
        // Sailing to 101 instead of 103 fails the quest, and the save string stays at "1,52,".
        SailTo(101);
        Assert.StartsWith(Opening("tQ53_FailedDialog") + "Willemstad", Reply("OK"));
        Assert.False(Player.job.Has());
        Assert.StartsWith("1,52,", SideQuestsManager.GetSaveString());
        Assert.Empty(errors);
    }

    [Fact]
    public void A_dig_off_the_map_fails_the_treasure_quest_and_leaves_the_island()
    {
        SailTo(201);
        Player.task = (int)eTask.skill;
        Player.maxMap = 1;
        SideQuestsManager.LoadFromSaveString("1,57,0");
        SailTo(110);
        Click(GameObject.Find("IngameUI/Quest0"));
        Reply("Yes");
        Reply("OK");
        int gold = Player.GetGold();
        Click(ShipControl.Instance().showMapButton);
        Click(Map.GetLocation(1004).gameObject);
        for (int i = 0; i < 200 && !TreasureIsland.instance; i++)
            Engine.Frame();
        Engine.Run(10);
        Reply("OK");
        // Digging at the landing spot without walking fails the quest, pays nothing and still
        // leaves the island with the ship intact.
        Click(GameObject.Find("TreasureIsland/UI/Dig"));
        Assert.StartsWith(Opening("tQ58_FailedDialog"), Reply("OK"));
        Assert.False(Player.job.Has());
        Assert.Equal(gold, Player.GetGold());
        for (int i = 0; i < 200 && TreasureIsland.instance; i++)
            Engine.Frame();
        Settle();
        Assert.True(ShipControl.GetShip());
        Assert.Empty(errors);
    }
}
