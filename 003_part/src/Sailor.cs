/*
 * Links this sailor to the Ship on its nearest ancestor at start, and removes the component if
 * none exists.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Sailor : MonoBehaviour {
    public Ship ship;

    public virtual IEnumerator Start() {
        Transform parent = transform;
        // A ship assigned beforehand skips the search, and only ancestors are checked, never this
        // object itself.
        while (parent && !ship) {
            parent = parent.parent;
            if (parent)
                ship = parent.GetComponent(typeof(Ship)) as Ship;
        }
        if (!parent || !ship) {
            Destroy(this);
            yield break;
        }
        yield return null;
        yield return null;
    }

    public virtual void Main() {
    }
}
