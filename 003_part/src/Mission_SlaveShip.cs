/*
 * Runs a slave-ship interception. Start clears friendships and runs two coroutines side by side.
 * Idle shows the intro and waits until no ship is hostile to the player, then awards the victory,
 * logs it and sets finished. OtherShip may, minutes later, spawn a military ship of a random party
 * that attacks the player, unless finished is already set. GetFreeRandomPointAround finds open sea
 * for that ship.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class Mission_SlaveShip : MonoBehaviour
{
    /// <summary>
    /// Shared between the coroutines so that OtherShip adds no ship once Idle has ended the
    /// mission.
    /// </summary>
    private bool finished;

    public virtual void Start()
    {
        Party.ResetFriends();
        StartCoroutine(Idle());
        StartCoroutine(OtherShip());
    }

    public virtual System.Collections.IEnumerator Idle()
    {
        yield return new WaitForSeconds(1);
        Mission_UI.MessageBox("tMeetSlaveShip", false, null);
        while (true)
        {
            yield return new WaitForSeconds(1f);
            if (IngameUI.IsVisible() && !ShipsManager.IsEnemyShip(
                    eParty.player))
            {
                if (Player.Victory())
                {
                    Mission_UI.Victory();
                }

                GameAnalytics.LogMissionVictory("Intercept");
                Mission_UI.EnableMap();
                finished = true;
                break;
            }
        }
    }

    public virtual System.Collections.IEnumerator OtherShip()
    {
        // The reinforcement appears only after task 21 and from player level 3.
        if (Player.task <= 21 || Player.GetLevel() < 3)
            yield break;
        // Random.Range with int arguments excludes the maximum, so the delay is 2 to 11 minutes,
        // or 120 to 660 seconds.
        yield return new WaitForSeconds(
            60 * UnityEngine.Random.Range(2, 12));
        while (!IngameUI.IsVisible()) yield return null;

        if (finished)
        {
            yield break;
        }

        Ship myShip = ShipControl.GetShip();
        if (!myShip)
            yield break;
        var shipType = ShipData.GetMilitaryShip(Player.maxMap);
        eParty party = Party.GetRandomParty();
        Ship[] ships = ShipsManager.GetAllShips();
        Ship merchantShip = null;
        // Finds the first ship whose party is a nation. The newcomer's party is made its friend
        // before the newcomer spawns.
        foreach (Ship ship in ships)
        {
            if (ship && Party.IsNation(ship.party))
            {
                merchantShip = ship;
                break;
            }
        }

        if (merchantShip)
            Party.SetFriend(party, merchantShip.party);
        Manifest man = new Manifest();
        man.Init(eManifest.ship, shipType);
        Vector3 pos = GetFreeRandomPointAround(myShip.transform.position, 800,
            60);
        // GetFreeRandomPointAround returns its input when all 100 tries fail, so an unchanged
        // position means no free point was found and nothing spawns.
        if (pos == myShip.transform.position)
            yield break;
        man.SpawnShip(pos, 0);
        man.ship.SetParty(party);
        man.ship.gameObject
            .SendMessage("SetBehaviour", eAI.attack);
        man.ship.SetColor(Mission.GetMilitaryColor(party));
        Mission_UI.MessageBox("tMilitaryShipApproaching", false, null);
    }

    public virtual Vector3 GetFreeRandomPointAround(
        Vector3 pos,
        float searchRadius,
        float sphereRadius)
    {
        // Tries up to 100 points exactly searchRadius from pos. A sphere is swept down from
        // sphereRadius + 500 over that height plus 100. The first point with no hit is returned at
        // y = 0, and pos is returned if every try hits.
        Vector3 ret = pos;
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
                ret = v;
                break;
            }
        }

        return ret;
    }

    public virtual void Main()
    {
    }
}
