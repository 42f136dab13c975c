/*
 * Runs a town-defence battle. Start clears friendships and starts Idle, which starts OtherShip to
 * spawn attacking ships near the player's ship. Idle then polls for the end state, and MissionEnd
 * records the town victory and reopens the map.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class Mission_ProtectTown : MonoBehaviour
{
    public virtual void Awake()
    {
    }

    public virtual void Start()
    {
        Party.ResetFriends();
        StartCoroutine(Idle());
    }

    public virtual System.Collections.IEnumerator Idle()
    {
        StartCoroutine(OtherShip());
        yield return null;
        Radar_on_sea.showFort = false;
        // Waits 50 frames and then one more second before the first end check. Without this delay,
        // IsEnemyShipInArea could be asked before OtherShip has spawned anything, because
        // OtherShip itself waits at least two frames for the player's ship.
        int i = 0;
        while (i < 50)
        {
            yield return null;
            i++;
        }

        yield return new WaitForSeconds(1);
        while (true)
        {
            yield return new WaitForSeconds(1.35f);
            if (IngameUI.IsVisible() && !ShipsManager.IsEnemyShipInArea())
            {
                StartCoroutine(MissionEnd());
                break;
            }
        }
    }

    private System.Collections.IEnumerator MissionEnd()
    {
        yield return new WaitForSeconds(5);
        while (!IngameUI.IsVisible()) yield return null;
        // Runs only after the 5 s pause and once the UI is visible again. The victory screen shows
        // only when Player.Victory() returns true, but the map is enabled either way.
        Player.attackTownVictory = true;
        if (Player.task == 27)
        {
            TaskManager.AttackTown();
        }

        Message.Hide();
        if (Player.Victory())
        {
            Mission_UI.Victory();
        }

        Mission_UI.EnableMap();
    }

    public virtual System.Collections.IEnumerator OtherShip()
    {
        yield return null;
        yield return null;
        Ship myShip = ShipControl.GetShip();
        while (!myShip)
        {
            yield return null;
            myShip = ShipControl.GetShip();
        }

        // The ship count cycles with the day. Day 7 gives 1 + 7 % 3 = 2 ships, and day 9 gives 1.
        var shipsCnt = 1 + Player.day % 3;
        int i = 0;
        while (i < shipsCnt)
        {
            var shipType = ShipData.GetPirateShip(Player.maxMap, i);
            eParty party = Player.homeParty;
            Manifest man = new Manifest();
            man.Init(eManifest.ship, shipType);
            // Each attacker is placed 400 units from the player where a 60-radius sphere hits
            // nothing. It joins the player's home party and gets attack behaviour.
            Vector3 pos = GetFreeRandomPointAround(myShip.transform.position, 400, 60);
            man.SpawnShip(pos, 0);
            man.ship.SetParty(party);
            man.ship.gameObject
                .SendMessage("SetBehaviour", eAI.attack);
            man.ship.SetColor(Mission.GetMilitaryColor(party));
            i++;
        }
    }

    public virtual Vector3 GetFreeRandomPointAround(
        Vector3 pos,
        float searchRadius,
        float sphereRadius)
    {
        // Tries up to 100 random directions. Each point lies exactly searchRadius from pos because
        // the direction is normalized. A sphere is swept down from sphereRadius + 500 over that
        // height plus 100, and the first point with no hit is returned at y = 0. With sphereRadius
        // 60, the cast starts at y = 560 and ends at y = -100. If every try hits, pos comes back
        // unchanged.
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
