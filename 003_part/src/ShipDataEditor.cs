/*
 * Empty Unity component with no fields or behaviour.
 */
using System;
using UnityEngine;

[Serializable]
public class ShipDataEditor : MonoBehaviour
{
    public ShipDataEditor()
    {
    }
}
