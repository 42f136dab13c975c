/*
 * Labels one ship type with its class name and, when the player owns any, a count and the OK
 * material.
 */
using System;
using UnityEngine;

[Serializable]
public class ShipTypeIcon : MonoBehaviour
{
    public eShipType type;
    public Material materialOK;
    private Material materialNO;
    private Renderer r;
    public TextMesh text;
    public ShipTypeIcon()
    {
    }
    public virtual void Awake()
    {
        r = GetComponent<Renderer>();
        // The renderer's starting material is kept as the fallback for an unowned type.
        materialNO = r.material;
    }

    public virtual void OnEnable()
    {
        // Runs on each enable, so reshowing the icon refreshes it.
        text.text = ShipData.GetClassName(type);
        int curNum = Player.CountShipOfType(type);
        if (curNum > 0)
        {
            r.material = materialOK;
            // Example: three owned ships append " x3".
            text.text = text.text + " x" + curNum;
        }
        else
        {
            r.material = materialNO;
        }
    }
}
