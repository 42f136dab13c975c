/*
 * Allows one component per game object; its overlay event ignores subscriptions, and Initialized
 * always reports false.
 */
using UnityEngine;


[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour {
    public int gameAppId;

    public delegate void BoolEvent(bool arg);

    BoolEvent overlayActivatedEvent = null;

    public static event BoolEvent overlayActivated {
        add {
        }
        remove {
        }
    }

    public static bool Initialized {
        get {
            return false;
        }
    }
}
