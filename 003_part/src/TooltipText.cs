/*
 * Holds a tooltip's text key and optional shortcut for TooltipManager.
 */
using UnityEngine;

[System.Serializable]
public class TooltipText : MonoBehaviour
{
    public string text;
    public KbdShortcut kbdShortcut;
    public virtual void  Main()
    {
    }

}
