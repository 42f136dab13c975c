/*
 * Keeps a shadow object flat, just below zero height, under its parent ship, shifted along the sun
 * direction each frame.
 */
using System;
using UnityEngine;

[Serializable]
public class ShipShadow : MonoBehaviour
{
    public ShipShadow()
    {
    }
    public virtual void Start()
    {
        transform.localEulerAngles = new Vector3(90, 0, 0);
    }
    public virtual void Update()
    {
        var target = transform.parent.position;
        target += (Weather.sunDir * 1.5f);
        // A fixed height keeps the shadow on one plane whatever height the ship is at.
        target.y = -0.1f;
        transform.position = target;
    }
}
