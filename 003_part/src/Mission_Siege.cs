/*
 * Clears friendships and, after 0.4 s, checks once a second until the UI is visible and no ship is
 * hostile to the player. It then hides the message, records the siege victory, shows the victory
 * screen and enables the map.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class Mission_Siege : MonoBehaviour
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
        yield return new WaitForSeconds(0.4f);
        while (true)
        {
            yield return new WaitForSeconds(1f);
            if (IngameUI.IsVisible() && !ShipsManager.IsEnemyShip(eParty.player))
            {
                Message.Hide();
                Player.VictorySiege();
                Mission_UI.Victory();
                Mission_UI.EnableMap();
                break;
            }
        }
    }

    public virtual void Main()
    {
    }
}
