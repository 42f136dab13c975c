// The port's jobs, run as the player does them: the game starts at sea near Maracaibo, the map
// sails the fleet into a port, a window is opened as its opener shows it and its buttons are
// clicked (the click MUI_Input delivers); then what the game holds is read back.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Base for the port tests. It starts the game once, sails by clicking the map, opens HUD windows
/// and clicks as the player would, waiting frames after each step so the game's effects land before
/// anything is read back.
/// </summary>
public abstract class PortGame : GameTest
{
    // Frames until the scene's fleet is in command and the scene has faded in.
    protected static void Settle()
    {
        // Waits at most 400 frames for a ship in command, no fade, and more than 30 frames. The 20
        // frames after that let the scene finish its own start-up.
        for (int i = 0; i < 400 && !(ShipControl.GetShip() && !MUI_Fade.IsFading() && Time.frameCount > 30); i++)
            Engine.Frame();
        Engine.Run(20);
    }

    // The start, then the map's trip to the area: the map opened by its HUD button, the place
    // clicked (only a place the map shows).
    protected static void SailTo(int area, string message = "Click")
    {
        // The game starts only when no scene builder exists. A second trip in the same test reuses
        // the running game.
        if (!Object.FindObjectsOfType<SceneBuilder>().Any())
        {
            Program.Start();
            Scenes.Register();
            SceneManager.LoadScene(LoadingLevel.levelGame);
            Settle();
        }
        // This builder belongs to the scene being left. The loop below ends once Unity has
        // destroyed it, which means the new scene has replaced it, or after 200 frames.
        SceneBuilder scene = Object.FindObjectsOfType<SceneBuilder>()[0];
        Click(ShipControl.Instance().showMapButton);
        // The location is dragged into view by its sibling "Sea", so the place can be clicked as a
        // shown button.
        DragIntoView(Map.GetLocation(area).gameObject, Map.GetLocation(area).transform.parent.Find("Sea").gameObject);
        if (message == "Click")
            Click(Map.GetLocation(area).gameObject);
        else
            Press(Map.GetLocation(area).gameObject, message);
        for (int i = 0; i < 200 && scene; i++)
            Engine.Frame();
        Settle();
    }

    // The player's first base (its task reached), from the sea.
    protected static void SailToOwnBase()
    {
        // The first trip goes out to sea. The task and base values are set between the trips, so
        // they are in place when the map is opened for the base's area.
        SailTo(201);
        Player.task = (int)eTask.towns;
        Player.maxBaseArea = 0;
        SailTo(0);
    }

    // A window of the scene, opened by its button on the HUD.
    protected static T Open<T>(string opener) where T : Component
    {
        // The HUD button is found by name under IngameUI. The window it opens is the first entry
        // of its dialog's button list, and T is read from that object. Open<Transform> returns the
        // window itself.
        GameObject button = GameObject.Find("IngameUI/" + opener);
        Click(button);
        return button.GetComponent<MUI_DialogWindow>().button[0].GetComponent<T>();
    }

    // The player's click on a button: only one that is shown can be clicked.
    protected static void Click(GameObject button)
    {
        ClickOn(button);
        // One frame runs so the click's handler has acted before anything is checked.
        Engine.Frame();
    }

    // The message of a click or other action on a button, sent only if it can be clicked.
    protected static void Press(GameObject button, string message)
    {
        Assert.True(button.activeInHierarchy, button.name + " is not shown");
        Collider box = button.GetComponent<Collider>();
        // A button with no collider counts as clickable. One with a collider must have it enabled.
        Assert.True(!box || box.enabled, button.name + " can not be clicked");
        button.SendMessage(message);
        Engine.Frame();
    }

    /// <summary>
    /// The key is held for one frame and released for another, so it is seen as one press, and the
    /// next call is a new press.
    /// </summary>
    protected static void Key(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.Frame();
        Input.SetKey(key, false);
        Engine.Frame();
    }

    protected static void Click(Component window, string button)
    {
        Click(window.transform.Find(button).gameObject);
    }

    // The message box shown now (empty when none), and its answer.
    protected static string Message()
    {
        Mission_UI ui = Mission_UI.Instance();
        // Returns an empty string while no box is shown, so callers can wait for a message by its
        // length.
        return ui.messageBox.activeSelf ? ui.messageText.text : string.Empty;
    }

    // A text as one line (the kit's line breaker wraps it).
    protected static string Flat(TextMesh t)
    {
        return t.text.Replace("\n", " ");
    }

    protected static void Answer(bool yes)
    {
        Mission_UI ui = Mission_UI.Instance();
        // Yes clicks OK when OK is shown, and otherwise Yes.
        Click(yes ? (ui.buttonOK.activeSelf ? ui.buttonOK : ui.buttonYes) : ui.buttonNo);
    }
}

public class PortTests : PortGame
{
    // The icon of a good in the shop: the ship's side or the town's.
    static GameObject Good(Component shop, eCargo c, string side)
    {
        // The cargo button is picked both by name and by the function it calls. "OnShipCargo"
        // sells from the ship, and "OnOtherCargo" buys from the town. First throws if no such
        // button exists.
        return shop.GetComponentsInChildren<MUI_click_CallFunction_Int>()
            .First(b => b.name == "Cargo_" + c && b.functionToCall == side).gameObject;
    }

    [Fact]
    public void The_shop_sells_and_buys_the_towns_goods_and_repairs_the_ship()
    {
        SailTo(101);
        Manifest ship = ShipControl.GetShip().manifest;
        // Picks the first of nine cargo kinds, counting from wood, that has at least 10 units
        // aboard, so a sale of 10 can go through.
        eCargo good = Enumerable.Range((int)eCargo.wood, 9).Select(i => (eCargo)i).First(c => ship.hold.GetCount(c) >= 10);
        int held = ship.hold.GetCount(good);
        Player.SetGold(0);
        var shop = Open<Ship_UI_Shop>("CargoShop");
        // With the amount set to 10 and no gold, selling 10 brings exactly 10 times the sell
        // price.
        Click(shop, "Amount10");
        Click(Good(shop, good, "OnShipCargo"));
        Assert.Equal(held - 10, ship.hold.GetCount(good));
        Assert.Equal(10 * Cargo.SellPrice((int)good), Player.GetGold());

        held = ship.hold.GetCount(eCargo.rum);
        // Gold for exactly 5 rum at an amount of 10 buys 5 and leaves 0. A purchase stops at the
        // gold.
        Player.SetGold(5 * Cargo.BuyPrice(eCargo.rum));
        Click(Good(shop, eCargo.rum, "OnOtherCargo"));
        Assert.Equal(held + 5, ship.hold.GetCount(eCargo.rum));
        Assert.Equal(0, Player.GetGold());
        Assert.Contains(Trl.GetFormat("tShopBought", "5", (5 * Cargo.BuyPrice(eCargo.rum)).ToString()), shop.infoText.text);

        ship.SetHull(ship.GetHull() - 10);
        Player.SetGold(100);
        Click(shop, "Amount1");
        // With the amount at 1 the repair still restores the whole hull. For 10 missing points it
        // costs 10 times the repair price, taken from 100.
        Click(shop, "Repair");
        Assert.Equal(ShipData.GetHull(ship), ship.GetHull());
        Assert.Equal(100 - 10 * Cargo.hullRepairPrice, Player.GetGold());

        held = ship.hold.GetCount(eCargo.sugar);
        Player.SetGold(Cargo.BuyPrice(eCargo.sugar));
        Click(Good(shop, eCargo.sugar, "OnOtherCargo"));
        Assert.Equal(held + 1, ship.hold.GetCount(eCargo.sugar));

        // The close button and the shop's key close it, and the HUD is back.
        Assert.False(IngameUI.IsVisible());
        Click(shop, "Close");
        Assert.True(IngameUI.IsVisible());
        Key(KeyCode.C);
        Assert.True(shop.gameObject.activeSelf);
        Key(KeyCode.C);
        Assert.False(shop.gameObject.activeSelf);
        Assert.True(IngameUI.IsVisible());
        Assert.Empty(errors);
    }

    [Fact]
    public void A_sea_map_and_a_ship_are_bought_in_port()
    {
        SailTo(101);
        Player.SetGold(1500);
        Player.maxMap = 2;
        var maps = Open<Ship_UI_BuyMap>("BuyMap");
        // 1500 gold and the price shown as 1000 leave 500. The map count rises from 2 to 3, and
        // the buy button is then hidden with the port's status text.
        Assert.Equal("Price 1000 coins", maps.price.text);
        Click(maps, "Buy");
        Assert.Equal(500, Player.GetGold());
        Assert.Equal(3, Player.maxMap);
        Assert.False(maps.button[0].activeSelf);
        Assert.Equal(Trl.Get("tCantBuyMapInThisPort"), maps.status.text);
        Click(maps, "Close");

        Player.SetGold(100000);
        float reputation = Player.GetReputation(eParty.spain);
        int ships = Player.GetNumberOfCreatedShipsInThisArea();
        var shipyard = Open<Ship_UI_BuyShip>("BuyShip");
        Assert.All(shipyard.shipSlot, s => Assert.True(s.activeSelf));
        // Slot 1's price and type are read before buying. They must match the gold taken and the
        // type of the last ship in the manifest.
        int price = int.Parse(shipyard.textPrice[1].text);
        string type = shipyard.textType[1].text;
        Click(shipyard.buttonBuy[1]);
        Assert.Equal(100000 - price, Player.GetGold());
        Assert.Equal(ships + 1, Player.GetNumberOfCreatedShipsInThisArea());
        Assert.Equal(type, ShipData.GetTypeName(Player.manifest.Last().typeID));
        Assert.False(shipyard.shipSlot[1].activeSelf);
        // Buying the ship also raises the reputation with eParty.spain, hides the bought slot,
        // closes the shipyard and brings back the HUD.
        Assert.True(Player.GetReputation(eParty.spain) > reputation);
        Assert.False(shipyard.gameObject.activeSelf);
        Assert.True(IngameUI.IsVisible());
        Assert.Empty(errors);
    }

    [Fact]
    public void A_ship_is_renamed_and_upgraded()
    {
        SailTo(101);
        Manifest ship = ShipControl.GetShip().manifest;
        int price = ShipData.GetRenamePrice(ship.typeID);
        Player.SetGold(price + 600);
        var rename = Open<Ship_UI_Rename>("Rename");
        Assert.Equal(ship.myName, rename.inputName.text);
        Click(rename.inputName.gameObject);
        // One backspace more than the name's length clears the field. The typed name
        // "Sea%Dragon*of the North" is stored as "Sea Dragon of th": % and * each become a space,
        // and the result is cut to 16 characters.
        Input.Type("\b" + new string('\b', ship.myName.Length) + "Sea%Dragon*of the North");
        Engine.Frame();
        Click(rename, "Rename");
        Assert.Equal("Sea Dragon of th", ship.myName);
        // The rename cost exactly its price out of price + 600, leaving 600.
        Assert.Equal(600, Player.GetGold());
        Assert.False(rename.gameObject.activeSelf);

        var upgrades = Open<Ship_UI_Upgrades>("Upgrades");
        Click(upgrades.buttons.transform.Find("hp1").gameObject);
        Assert.True(upgrades.upgradeButton.activeSelf);
        // No ad is ever on offer: no free upgrade for a video.
        Assert.False(upgrades.descriptionWindow.transform.Find("FreeForVideo").GetComponent<Collider>().enabled);
        // The hp1 upgrade takes 500 of the 600. Afterwards the description closes and the list of
        // upgrades shows again.
        Click(upgrades.upgradeButton);
        Assert.True(ship.upgrade.Has((int)eUpgrade.hp1));
        Assert.Equal(100, Player.GetGold());
        Assert.False(upgrades.descriptionWindow.activeSelf);
        Assert.True(upgrades.buttons.activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void The_crew_is_paid_weekly_in_port_or_deserts()
    {
        // Going out first, then setting the last payday 20 days back, makes the trip home add its
        // own days to the 20.
        SailTo(201);
        Player.lastPaymentDay = Player.day - 20;
        SailTo(101);
        // Whole weeks only: if the trip took 3 days, 23 / 7 = 3 weeks are owed.
        int weeks = (Player.day - Player.lastPaymentDay) / 7;
        int toPay = weeks * Player.GetCrewPayment();
        Player.SetGold(toPay + 50);
        float captain = Player.GetReputationCaptain();
        GameObject window = Open<Transform>("PayCrew").gameObject;
        var pay = window.transform.parent.GetComponent<Ship_UI_Payment>();
        Engine.Run(3);
        Assert.True(pay.IsPaymentRequired());
        Assert.Equal(Trl.Get("tCrewNeedPayment") + " " + toPay + " " + Trl.Get("tcoins"), Flat(pay.textPay));
        int last = Player.lastPaymentDay;
        Click(pay.buttonPay);
        Assert.Equal(50, Player.GetGold());
        // Paying advances the last payday by the weeks paid, but never past today. The captain's
        // reputation rises by 0.03, compared to three decimals.
        Assert.Equal(System.Math.Min(last + weeks * 7, Player.day), Player.lastPaymentDay);
        Assert.False(pay.IsPaymentRequired());
        Assert.Equal(captain + 0.03f, Player.GetReputationCaptain(), 3);

        Manifest ship = ShipControl.GetShip().manifest;
        int crew = ship.GetCrew();
        int hull = ship.GetHull();
        // The crew is set 4 below what the ship needs for upkeep, and the count is read again
        // afterwards.
        ship.SetCrew(ShipData.GetMaintanenceCrew(ship.typeID) - 4);
        crew = ship.GetCrew();
        Click(window.transform.Find("Wait").gameObject);
        // Waiting loses a tenth of the crew, rounded down, but at least 1: a crew of 16 loses 1,
        // and a crew of 30 loses 3. The last payday becomes 6 days ago.
        Assert.Equal(crew - System.Math.Max(1, crew / 10), ship.GetCrew());
        Assert.Equal(Player.day - 6, Player.lastPaymentDay);
        Assert.Contains(Trl.Get("tSailorsDeserted"), pay.textInfo.text);
        Assert.True(ship.GetHull() < hull);
        // Compared with the value before paying, the wait takes away the payment's 0.03 rise and
        // as much again.
        Assert.Equal(captain - 0.03f, Player.GetReputationCaptain(), 3);
        Click(pay.windowInfo.transform, "Close");
        Click(window.transform, "Close");
        Assert.False(window.activeSelf);
        Assert.True(IngameUI.IsVisible());
        Assert.Empty(errors);
    }

    [Fact]
    public void A_ship_sails_off_on_its_own_and_reports_its_earnings()
    {
        SailTo(101);
        // One frame lets the new ship appear before it is selected.
        Player.CreateBoughtShip(601, string.Empty);
        Manifest brig = Player.manifest.Last();
        Engine.Frame();
        ShipControl.SelectShip(brig.ship);
        var info = Open<Ship_Info>("ShipInfo");
        Click(info, "SendToMission");
        var mission = GameObject.Find("Windows/Ship_UI_IndependentMission").GetComponent<Ship_UI_IndependentMission>();
        Click(mission, "SafeTradeInfo");
        int least = Player.GetIndependentMissionEarningsWeekly(brig, eIndependentMissionType.safeTrade, false);
        // The info names the weekly earnings of the safe trade as a range, from the least to twice
        // the least.
        Assert.Equal(Trl.GetFormat("tIndependentMissionSafeTradeDescr", least.ToString(), (2 * least).ToString()), mission.infoText.text);
        Click(mission, "SafeTrade");
        // Sent away, the ship's object is destroyed, so Unity's bool test on it is false.
        Assert.False(brig.ship);
        Assert.Equal(Trl.Get("tShipSendToIndependentMissionInfo_SafeTrade"), Message());
        Answer(true);

        int gold = Player.GetGold();
        int day = Player.day;
        // The map limit is raised so the area of the next trip can be reached.
        Player.maxMap = 12;
        SailTo(162);
        int weeks = (Player.day - day) / 7;
        Assert.True(weeks > 0);
        // Earnings are paid for each whole week away: with a least of 100 over 2 weeks, the gold
        // rises by 200 to 400. The report may come some frames after arrival, which is why the
        // loop waits for it.
        Assert.InRange(Player.GetGold() - gold, least * weeks, 2 * least * weeks);
        for (int i = 0; i < 100 && Message().Length == 0; i++)
            Engine.Frame();
        Assert.Equal(Trl.GetFormat("tIndependentMissionEarnings", brig.myName, (Player.GetGold() - gold).ToString()), Message());
        Assert.Empty(errors);
    }

    [Fact]
    public void Base_buildings_are_built_upgraded_demolished_and_produce()
    {
        SailToOwnBase();
        Player.SetGold(10000);
        var buildings = Open<Ship_UI_Buildings>("Buildings");
        Ship_UI_Building window = buildings.buildingWindow;
        Click(buildings, "Tavern");
        Assert.True(window.gameObject.activeSelf);
        // The window shows the price and the player's gold before anything is bought.
        Assert.Equal(Trl.Get("tPrice") + " " + BData.BCost(eBuilding.Tavern), window.bPrice.text);
        Assert.Equal("10000", window.goldValue.text);
        Click(window, "Build");
        Manifest tavern = Player.GetBuildingManifestInThisBase(eBuilding.Tavern);
        Assert.Equal(10000 - BData.BCost(eBuilding.Tavern), Player.GetGold());
        Assert.False(window.gameObject.activeSelf);
        Assert.True(buildings.gameObject.activeSelf);

        Click(buildings, "Tavern");
        Click(window, "Build");
        Assert.Equal(2, tavern.b_level);
        // The second build raises the level to 2 for twice the cost. A cost of 1000 therefore
        // leaves 10000 - 3000 = 7000.
        Assert.Equal(10000 - 3 * BData.BCost(eBuilding.Tavern), Player.GetGold());

        Player.AddDays(7);
        Click(buildings, "Close");
        Open<Ship_UI_Buildings>("Buildings");
        // A week passes, and reopening the window pays the building's production once.
        Assert.Equal(10000 - 3 * BData.BCost(eBuilding.Tavern) + BData.Production(tavern), Player.GetGold());
        Engine.Run(60);
        // The building's house appears in the base scene after some frames.
        Assert.True(GameObject.Find("Windows/BaseHouses/Tavern"));

        Click(buildings, "Tavern");
        Click(window, "Demolish");
        // Demolishing first asks for confirmation, and the building is removed only after a yes.
        Assert.Equal(Trl.GetFormat("tDemolishConfirmMsg", BData.GetName(eBuilding.Tavern)), Message());
        Answer(true);
        Assert.Null(Player.GetBuildingManifestInThisBase(eBuilding.Tavern));
        Assert.Empty(errors);
    }

    [Fact]
    public void The_merchant_guilds_window_opens_the_auto_merchant_where_the_base_has_a_shop()
    {
        SailToOwnBase();
        Player.SetGold(10000);
        Player.AddRubiesFromOtherSource(1);
        var buildings = Open<Ship_UI_Buildings>("Buildings");
        Ship_UI_Building window = buildings.buildingWindow;
        foreach (string b in new[] { "Warehouse", "Shop", "MerchantGuild" })
        {
            Click(buildings, b);
            Click(window, "Build");
        }
        Collider auto = window.transform.Find("AutoMerchant").GetComponent<Collider>();
        Click(buildings, "Warehouse");
        // The auto merchant can be clicked only in the guild's window, not in the other buildings'
        // windows.
        Assert.False(auto.enabled);
        Click(window, "Close");
        Click(buildings, "MerchantGuild");
        Assert.True(auto.enabled);
        Click(auto.gameObject);
        // The shop it opens is the building window's own cargo shop, and its other-side text
        // starts with the auto merchant title.
        Ship_UI_Shop shop = window.windowShopCargo;
        Assert.True(shop.gameObject.activeSelf);
        Assert.StartsWith(Trl.Get("tShopAutoMerchant"), shop.otherText.text);
        Assert.Empty(errors);
    }

    [Fact]
    public void A_letter_of_marque_is_bought_and_returned_and_a_flag_chosen()
    {
        SailTo(101);
        eParty nation = Map.GetLocation(101).party;
        var politics = Open<ChooseParty>("LetterOfMarque");
        Assert.True(politics.buttonBuy.activeSelf);
        // Exactly the cost is given, so the purchase leaves 0. The player joins the port's nation,
        // and the window shows that nation's flag.
        Player.SetGold(politics.cost);
        Click(politics.buttonBuy);
        Assert.Equal(0, Player.GetGold());
        Assert.Equal(nation, Player.homeParty);
        Assert.Same(Party.GetFlagMaterial(nation), politics.flag.material);
        Click(politics, "Close");
        Open<ChooseParty>("LetterOfMarque");
        // Returning the letter makes the player a freelancer again.
        Click(politics.buttonFree);
        Assert.Equal(eParty.freelancer, Player.homeParty);
        Click(politics, "Close");

        Player.maxBaseArea = 0;
        var flags = Open<ChooseFlag>("Flag");
        Click(flags, "Flag0");
        // Flag0 selects the pirate1 flag, and the window shows the material loaded from
        // Flags/pirate1.
        Assert.Equal((int)eParty.pirate1, Player.GetMyFlag());
        Assert.Same(Resources.Load("Flags/pirate1"), flags.flag.material);
        // The ship's flag shows the new flag at once.
        RigElement flag = System.Array.Find(ShipControl.GetShip().GetComponentsInChildren<RigElement>(), e => e.type == RigType.flag);
        Assert.Same(flags.flag.material, flag.GetComponent<Renderer>().sharedMaterial);
        Click(flags, "Own");
        // The own flag is stored as 0.
        Assert.Equal(0, Player.GetMyFlag());
        Assert.Empty(errors);
    }

    [Fact]
    public void The_ship_panel_steps_through_the_ships_here_and_keeps_one_in_port()
    {
        SailTo(101);
        Ship first = ShipControl.GetShip();
        Player.CreateBoughtShip(601, string.Empty);
        Engine.Frame();
        var info = Open<Ship_Info>("ShipInfo");
        // The next button is shown only while another ship is here. It switches the ship in
        // command and retitles the panel.
        Assert.True(info.nextButton.activeSelf);
        Click(info.nextButton);
        Ship second = ShipControl.GetShip();
        Assert.NotSame(first, second);
        Assert.Equal(second.manifest.myName, Flat(info.title));
        Click(info, "Close");
        Engine.Run(15);
        // After the panel closes, the HUD's ship text starts with the type name of the ship now in
        // command.
        Assert.StartsWith(ShipData.GetTypeName(second.manifest.typeID), GameObject.Find("IngameUI/PlayerHP/Text").GetComponent<TextMesh>().text);
        Open<Ship_Info>("ShipInfo");
        Click(info.prevButton);
        Assert.Same(first, ShipControl.GetShip());

        Assert.True(info.sailButton.activeSelf);
        // The sail button leaves the ship inactive, in port, and the stay button appears in its
        // place.
        Click(info.sailButton);
        Assert.False(first.manifest.activeShip);
        Assert.True(info.stayButton.activeSelf);
        Assert.Empty(errors);
    }

    static bool Enabled(GameObject button)
    {
        // A button counts as clickable only while its box collider is enabled.
        return button.GetComponent<BoxCollider>().enabled;
    }

    [Fact]
    public void Purchases_stop_at_the_gold_and_the_holds_space()
    {
        SailTo(101);
        Manifest ship = ShipControl.GetShip().manifest;
        // Filling the free space with balls leaves no room, so the rum bought at an amount of 100
        // is refused for space.
        ship.hold.Add(eCargo.ball, ship.hold.GetFreeSpace());
        var shop = Open<Ship_UI_Shop>("CargoShop");
        Click(shop, "Amount100");
        Player.SetGold(10000);
        Click(Good(shop, eCargo.rum, "OnOtherCargo"));
        Assert.EndsWith(Trl.Get("tShopNoSpace"), shop.infoText.text);
        // Sells the cargo taking the most weight aboard, counting units times weight and skipping
        // rum, which frees the most room.
        eCargo load = Enumerable.Range(0, (int)eCargo.num).Select(i => (eCargo)i).Where(c => c != eCargo.rum).OrderBy(c => -ship.hold.GetCount(c) * Cargo.weight[(int)c]).First();
        Click(Good(shop, load, "OnShipCargo"));
        int rum = ship.hold.GetCount(eCargo.rum);
        // Gold for 2 rum plus 1 buys 2 despite the amount of 100, leaving 1. The next purchase is
        // refused for gold.
        Player.SetGold(2 * Cargo.BuyPrice(eCargo.rum) + 1);
        Click(Good(shop, eCargo.rum, "OnOtherCargo"));
        Assert.Equal(rum + 2, ship.hold.GetCount(eCargo.rum));
        Assert.Equal(1, Player.GetGold());
        Click(Good(shop, eCargo.rum, "OnOtherCargo"));
        Assert.EndsWith(Trl.Get("tShopNoGold"), shop.infoText.text);
        Click(shop, "Close");

        Player.maxMap = 2;
        Player.SetGold(999);
        var maps = Open<Ship_UI_BuyMap>("BuyMap");
        // With 999 gold, short of the map's 1000, the buy button is hidden. At a map limit of 7,
        // the status says no more maps can be bought.
        Assert.False(maps.button[0].activeSelf);
        Player.maxMap = 7;
        Click(maps, "Close");
        Open<Ship_UI_BuyMap>("BuyMap");
        Assert.Equal(Trl.Get("tCantBuyMapNoMore"), maps.status.text);
        Click(maps, "Close");

        int ships = Player.manifest.Length;
        var shipyard = Open<Ship_UI_BuyShip>("BuyShip");
        // The shipyard's first buy button is disabled, and neither the manifest nor the gold
        // changes.
        Assert.False(Enabled(shipyard.buttonBuy[0]));
        Assert.Equal(ships, Player.manifest.Length);
        Assert.Equal(999, Player.GetGold());
        Click(shipyard, "Close");

        var politics = Open<ChooseParty>("LetterOfMarque");
        Assert.True(politics.cost > 999);
        Assert.EndsWith(Trl.Get("tPoliticsSailNotMoney"), Flat(politics.text));
        // With too little gold, the letter's buy button changes nothing.
        Click(politics.buttonBuy);
        Assert.Equal(eParty.freelancer, Player.homeParty);
        Assert.Equal(999, Player.GetGold());
        Assert.Empty(errors);
    }

    [Fact]
    public void Renaming_costs_only_a_new_name_and_an_upgrade_needs_the_one_before()
    {
        SailTo(101);
        Manifest ship = ShipControl.GetShip().manifest;
        string name = ship.myName;
        int price = ShipData.GetRenamePrice(ship.typeID);
        Player.SetGold(price - 1);
        var rename = Open<Ship_UI_Rename>("Rename");
        // One coin short disables the rename button and adds the missing-gold text.
        Assert.False(Enabled(rename.buttonRename));
        Assert.EndsWith(Trl.Get("tRenameShipGoldMissing"), Flat(rename.infoText));
        Player.SetGold(price);
        Click(rename, "Close");
        Open<Ship_UI_Rename>("Rename");
        // Renaming to the same name, and then to an empty one, changes nothing and charges
        // nothing.
        Click(rename, "Rename");
        rename.inputName.text = string.Empty;
        Click(rename, "Rename");
        Assert.Equal(name, ship.myName);
        Assert.Equal(price, Player.GetGold());
        Click(rename, "Close");

        var upgrades = Open<Ship_UI_Upgrades>("Upgrades");
        Click(upgrades.buttons.transform.Find("hp2").gameObject);
        // hp2 needs hp1 first. Its upgrade button is hidden, and the text names the upgrade it
        // needs.
        Assert.False(upgrades.upgradeButton.activeSelf);
        Assert.EndsWith(Trl.Get("tNeedUpgrade") + " " + Trl.Get("tUpgrade1"), Flat(upgrades.descriptionText));
        Click(upgrades.descriptionWindow.transform.Find("Back").gameObject);
        Click(upgrades.buttons.transform.Find("hp1").gameObject);
        Assert.False(upgrades.upgradeButton.activeSelf);
        // For hp1 with no gold left, the get-gold button is shown instead of the upgrade button.
        Assert.True(upgrades.getGoldButton.activeSelf);
        Assert.EndsWith(Trl.Get("tNotEnoughGold"), Flat(upgrades.descriptionText));
        Assert.Empty(errors);
    }

    [Fact]
    public void Buildings_need_the_one_before_the_gold_or_rubies_and_the_premium_unlock()
    {
        SailToOwnBase();
        // Exactly the gold for the three builds is given, so building them leaves 0.
        Player.SetGold(BData.BCost(eBuilding.Warehouse) + BData.BCost(eBuilding.Lumbermill) + BData.BCost(eBuilding.Tavern));
        var buildings = Open<Ship_UI_Buildings>("Buildings");
        Ship_UI_Building window = buildings.buildingWindow;
        Click(buildings, "Shipyard");
        Assert.False(window.button.activeSelf);
        // The shipyard needs the lumbermill, so its build button is hidden.
        Assert.EndsWith(Trl.GetFormat("tBuildPrevBuildingRequired", BData.GetName(eBuilding.Lumbermill)), Flat(window.bDescr));
        Click(window, "Close");
        foreach (string b in new[] { "Warehouse", "Lumbermill", "Tavern" })
        {
            Click(buildings, b);
            Click(window, "Build");
        }
        Assert.Equal(0, Player.GetGold());

        Click(buildings, "Church");
        Assert.Equal(Trl.Get("tUnlock"), window.buttonText.text);
        int gold = Player.GetGold();
        // The church needs an unlock. Build opens the premium shop and builds nothing, and the
        // gold is untouched.
        Click(window, "Build");
        GameObject premium = ShipControl.Instance().iapShopScript.gameObject;
        Assert.True(premium.activeSelf);
        Assert.Null(Player.GetBuildingManifestInThisBase(eBuilding.Church));
        Assert.Equal(gold, Player.GetGold());
        Click(premium.transform, "Close");
        Open<Ship_UI_Buildings>("Buildings");

        Click(buildings, "ConstructionOffice");
        // Without a ruby the office is not built and its window stays open. One ruby builds it and
        // is spent.
        Click(window, "Build");
        Assert.True(window.gameObject.activeSelf);
        Assert.Null(Player.GetBuildingManifestInThisBase(eBuilding.ConstructionOffice));
        Player.AddRubiesFromOtherSource(1);
        Click(window, "Build");
        Assert.NotNull(Player.GetBuildingManifestInThisBase(eBuilding.ConstructionOffice));
        Assert.Equal(0, Player.GetRubyCount());

        Player.SetGold(BData.BCost(eBuilding.Shipyard));
        Click(buildings, "Shipyard");
        Click(window, "Build");
        Click(buildings, "Close");
        Manifest ship = ShipControl.GetShip().manifest;
        ship.SetHull(ship.GetHull() - 5);
        // The ship panel's repair button leads to the cargo shop, where the repair is done.
        Ship_Info info = Open<Ship_Info>("ShipInfo");
        // The ship panel closes, and the cargo shop opens for the repair.
        Click(info.repairButton);
        Assert.True(GameObject.Find("Windows/Ship_UI_Shop"));
        Assert.False(info.gameObject.activeSelf);
        Assert.Empty(errors);
    }

    [Fact]
    public void Premium_and_under_crewed_ships_are_not_sent_away()
    {
        SailTo(101);
        // The first ship carries a store receipt. The second has only 3 crew.
        Player.CreateBoughtShip(281, "store receipt");
        Player.CreateBoughtShip(601, string.Empty);
        Engine.Frame();
        Manifest[] ships = Player.manifest.Skip(Player.manifest.Length - 2).ToArray();
        ships[1].SetCrew(3);
        // The crew needed is the required percent of the full crew, rounded down: 50 percent of 40
        // gives 20.
        int crew = Player.indepMiss_RequiredCrewPercent * ShipData.GetCrew(ships[1]) / 100;
        string[] refusals = { Trl.Get("tPremiumShipsCannotBeSendToIndependentMissionInfo"), Trl.GetFormat("tSendToIndependentMissionNoCrew", crew.ToString()) };
        for (int i = 0; i < 2; i++)
        {
            ShipControl.SelectShip(ships[i].ship);
            Click(Open<Ship_Info>("ShipInfo"), "SendToMission");
            // Each ship is refused with its own message, no mission window opens, and the ship
            // stays in its area after the answer.
            Assert.Equal(refusals[i], Message());
            Assert.False(GameObject.Find("Windows/Ship_UI_IndependentMission"));
            Answer(true);
            Assert.Equal(101, ships[i].area);
        }
        Assert.Empty(errors);
    }
}
