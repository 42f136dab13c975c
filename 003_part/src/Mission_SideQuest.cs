/*
 * Runs a side-quest battle whose kind and settings come from SideQuestsManager's active job. Start
 * waits two frames and records the enemy count and wave settings. For escort or rescue quests it
 * spawns the protected ships beside the player and befriends their party. For capture quests it
 * reads the minimum capture count. Only after that does it start Idle. Each second, Idle looks for
 * defeat (a protected ship lost or changing party), for an early capture win, and for a cleared
 * wave. It advances waves until the last one decides the outcome, and every outcome enables the
 * map and ends the loop.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class Mission_SideQuest : MonoBehaviour
{
    /// <summary>
    /// Enemy count taken at start. The final capture check wins only if exactly this many ships are
    /// captured or under a white flag.
    /// </summary>
    private int enemiesCount;
    private eQuestMissionType questType;
    private Ship[] escortedShips;
    private eParty escortedParty;
    /// <summary>
    /// -1 means no minimum, so Idle's early capture check stays off unless a capture quest sets a
    /// positive value.
    /// </summary>
    private int captureMinCount = -1;
    private Ship[] rescueShips;
    private eParty rescueParty;
    private int wave;
    private int wavesCnt;
    /// <summary>
    /// When true, every wave except the last counts as cleared with one enemy still afloat.
    /// </summary>
    private bool oneShipRemainingForNextWave;

    public virtual System.Collections.IEnumerator Start()
    {
        Party.ResetFriends();
        yield return null;
        yield return null;
        enemiesCount = ShipsManager.CountEnemyShips(eParty.player);
        questType = SideQuestsManager.ActiveQuestJob_QuestType();
        wave = 0;
        wavesCnt = SideQuestsManager.
            ActiveQuestJob_GetMissionEnemyShipsWavesCount();
        oneShipRemainingForNextWave = SideQuestsManager.
            ActiveQuestJob_IsOneShipRemainingForNextWave();
        if (questType == eQuestMissionType.escortShip)
        {
            Ship myShip = ShipControl.GetShip();
            while (!myShip)
            {
                yield return null;
                myShip = ShipControl.GetShip();
            }

            int[] escortIds = SideQuestsManager.
                ActiveQuestJob_GetEscortedShips();
            string[] escortNames = SideQuestsManager.
                ActiveQuestJob_GetEscortedShipsNames();
            escortedParty = SideQuestsManager.
                ActiveQuestJob_GetEscortedParty();
            Party.SetFriend(eParty.player, escortedParty);
            // Each escort spawns 200 units from the player with 40 units of clearance and follows
            // the player. A name is applied only while escortNames has an entry for that index, so
            // if the names array is shorter, the remaining ships keep the name Init gave them.
            escortedShips = new Ship[escortIds.Length];
            for (int i = 0; i < escortIds.Length; i++)
            {
                Manifest man = new Manifest();
                man.Init(eManifest.ship, escortIds[i]);
                Vector3 pos = GetFreeRandomPointAround(myShip.transform.position,
                    200, 40);
                man.SpawnShip(pos, 0);
                if (i < escortNames.Length)
                {
                    man.myName = Trl.Get(escortNames[i]);
                }

                escortedShips[i] = man.ship;
                man.ship.SetParty(escortedParty);
                man.ship.gameObject
                    .SendMessage("SetBehaviour", eAI.follow);
            }

            // The intro message depends on whether the quest's enemy party is a pirate party.
            if (Party.IsPirate(SideQuestsManager.
                    ActiveQuestJob_GetMissionEnemyParty())
            )
                Mission_UI.MessageBox("tMeetPirates", false, null);
            else
                Mission_UI.MessageBox("tMeetPatrol", false, null);
        }
        else if (questType == eQuestMissionType.rescueShip)
        {
            Ship myShip = ShipControl.GetShip();
            while (!myShip)
            {
                yield return null;
                myShip = ShipControl.GetShip();
            }

            int[] rescueIds = SideQuestsManager.
                ActiveQuestJob_GetRescueShips();
            string[] rescueNames = SideQuestsManager.
                ActiveQuestJob_GetRescueShipsNames();
            rescueParty = SideQuestsManager.
                ActiveQuestJob_GetRescueParty();
            Party.SetFriend(eParty.player, rescueParty);
            // Spawns the ships the same way as the escort branch, but shows no intro message.
            rescueShips = new Ship[rescueIds.Length];
            for (int i = 0; i < rescueIds.Length; i++)
            {
                Manifest man = new Manifest();
                man.Init(eManifest.ship, rescueIds[i]);
                Vector3 pos = GetFreeRandomPointAround(myShip.transform.position,
                    200, 40);
                man.SpawnShip(pos, 0);
                if (i < rescueNames.Length)
                {
                    man.myName = Trl.Get(rescueNames[i]);
                }

                rescueShips[i] = man.ship;
                man.ship.SetParty(rescueParty);
                man.ship.gameObject
                    .SendMessage("SetBehaviour", eAI.follow);
            }
        }
        else if (questType == eQuestMissionType.captureShip)
        {
            captureMinCount = SideQuestsManager.
                ActiveQuestJob_GetMinimumCaptureShipCount();
        }

        StartCoroutine(Idle());
    }

    public virtual System.Collections.IEnumerator Idle()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            if (escortedShips != null)
            {
                // A protected ship that is dead or no longer in the protected party means defeat,
                // but only while the UI is visible. Otherwise the loop goes on, and the check
                // repeats a second later.
                for (int i = 0; i < escortedShips.Length; i++)
                    if (!escortedShips[i].IsAlive() ||
                        escortedShips[i].party != escortedParty
                    )
                        if (IngameUI.IsVisible())
                        {
                            SideQuestsManager.ActiveQuestJob_OnDefeat();
                            Mission_UI.EnableMap();
                            yield break;
                        }
            }

            if (rescueShips != null)
            {
                for (int i = 0; i < rescueShips.Length; i++)
                    if (!rescueShips[i].IsAlive() ||
                        rescueShips[i].party != rescueParty
                    )
                        if (IngameUI.IsVisible())
                        {
                            SideQuestsManager.ActiveQuestJob_OnDefeat();
                            Mission_UI.EnableMap();
                            yield break;
                        }
            }

            // Capture quests can win here as soon as the captured or white-flag count reaches the
            // minimum, before any wave logic runs.
            if (captureMinCount > 0 && IngameUI.IsVisible() &&
                ShipsManager.CountAliveEnemyWhiteFlagOrCapturedShips(
                    eParty.player) >= captureMinCount
            )
            {
                SideQuestsManager.ActiveQuestJob_OnVictory();
                Mission_UI.EnableMap();
                break;
            }

            // The threshold is 1 only when another wave follows and the one-ship rule is on. With
            // wavesCnt 3 and the rule on, waves 0 and 1 clear at one enemy left. Wave 2 clears at
            // zero, which raises wave to 3 and ends the quest.
            if (IngameUI.IsVisible())
                if (ShipsManager.CountEnemyShips(eParty.player,
                        rescueShips) <= (
                        wave + 1 < wavesCnt && oneShipRemainingForNextWave
                            ? 1 : 0)
                )
                {
                    // The guard keeps wave from going past wavesCnt. With wavesCnt 0, the first
                    // cleared check ends the quest at once.
                    if (wave < wavesCnt) wave++;
                    if (wave >= wavesCnt)
                    {
                        // Sink and rescue quests win outright. Capture quests win if every enemy
                        // counted at start is captured or under a white flag, or if any ship was
                        // set on fire after its crew died; otherwise they lose. Other quest types,
                        // such as escort, make no victory or defeat call before the map is
                        // enabled.
                        if (questType == eQuestMissionType.sinkShip ||
                            questType == eQuestMissionType.rescueShip)
                            SideQuestsManager.ActiveQuestJob_OnVictory();
                        else if (questType == eQuestMissionType.captureShip)
                            if (ShipsManager.CountAliveEnemyWhiteFlagOrCapturedShips(
                                    eParty.player) == enemiesCount ||
                                ShipsManager.GetCountOfShipSetFireAfterCrewDied(
                                ) > 0
                            )
                                SideQuestsManager.ActiveQuestJob_OnVictory();
                            else SideQuestsManager.ActiveQuestJob_OnDefeat();
                        Mission_UI.EnableMap();
                        break;
                    }
                    else
                    {
                        while (!IngameUI.IsVisible()) yield return null;
                        SideQuestsManager.ActiveQuestJob_ShowIntermediateDialog(
                            wave);
                        Player.StartMissionWave(wave);
                    }
                }
        }
    }

    public virtual Vector3 GetFreeRandomPointAround(
        Vector3 pos,
        float searchRadius,
        float sphereRadius)
    {
        // Makes up to 100 tries at points exactly searchRadius from pos. It returns the first
        // point where the downward sphere sweep hits nothing, at y = 0, and pos itself if every
        // try hits.
        int tryCount = 100;
        float yStartPos = sphereRadius + 500;
        float rayLength = yStartPos + 100;
        while (tryCount > 0)
        {
            tryCount--;
            RaycastHit hit = new RaycastHit();
            Vector3 v = pos + new Vector3(
                            UnityEngine.Random.Range(-1f, 1f), 0,
                            UnityEngine.Random.Range(-1f, 1f)).normalized *
                        searchRadius;
            v.y = yStartPos;
            if (!Physics.SphereCast(
                v, sphereRadius, -Vector3.up, out hit, rayLength))
            {
                v.y = 0;
                return v;
            }
        }

        return pos;
    }

    public virtual void Main()
    {
    }
}
