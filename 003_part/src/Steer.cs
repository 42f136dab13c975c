/*
 * Turns this object about its local Y axis so that the angle is the negative of its owning Ship's
 * stern value on every frame. Start finds that Ship among the ancestors and, two frames later,
 * copies the ship's hull-destruction material onto this renderer.
 */
using System;

[Serializable]
public class Steer : UnityEngine.MonoBehaviour
{
    public Ship ship;

    public Steer()
    {
    }

    public virtual System.Collections.IEnumerator Start()
    {
        UnityEngine.Transform parent;
        parent = this.transform;
        // The search begins at the parent, so a Ship on this object itself is never found, and a
        // ship already assigned skips the search entirely.
        while (parent && !ship)
        {
            parent = parent.parent;
            if (parent) ship = (Ship) parent.GetComponent(typeof(Ship));
        }
        // With no Ship above, the component removes itself, and Update never runs with a null
        // ship.
        if (!parent || !ship)
        {
            UnityEngine.Object.Destroy(this);
            yield break;
        }

        yield return null;
        yield return null;
        GetComponent<UnityEngine.Renderer>().material = ship.hullForDestruction.material;
    }

    public virtual void Update()
    {
        UnityEngine.Vector3 angles = this.transform.localEulerAngles;
        angles.y = -ship.stern;
        this.transform.localEulerAngles = angles;
    }

    public virtual void Main()
    {
    }
}
