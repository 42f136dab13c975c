/*
 * Declares a component whose only member is an empty Main.
 */
using UnityEngine;

[System.Serializable]
public class TownGeneratorEditor : MonoBehaviour
{
    public virtual void  Main()
    {
    }

}
