/*
 * Shows a delayed tooltip for the TooltipText under the mouse. Each LateUpdate finds the target
 * and restarts a timer when the target is new or the mouse moves more than 5 pixels. Once
 * showDelay has passed, it calls ShowTooltip, which sizes a background to the translated text and
 * keeps the box between two anchor objects.
 */
using UnityEngine;

[System.Serializable]
public partial class TooltipManager : MonoBehaviour
{
    public GameObject tooltipObject;
    public GameObject tooltipBkg;
    public TextMesh tooltipText;
    public float showDelay;
    public GameObject upperLeftAnchor;
    public GameObject lowerRightAnchor;
    private Vector2 lastMousePos;
    private TooltipText currentTarget;
    private float startDelayTime;
    private Vector3 hitTargetPoint;
    public virtual void  Start()
    {
        tooltipObject.SetActive(false);
    }

    public virtual void  LateUpdate()
    {
        // With no mouse, or with the tooltips check in MUI_data off, any visible tooltip is hidden
        // and nothing else runs.
        if (!Platform.mouseAvailable || !MUI_data.Get(eCheck.tooltips))
        {
            if (tooltipObject.activeSelf)
            {
                tooltipObject.SetActive(false);
            }
            return;
        }
        TooltipText mouseTarget = GetTooltipUnderMouse();
        if (!mouseTarget)
        {
            if (tooltipObject.activeSelf)
            {
                tooltipObject.SetActive(false);
            }
            currentTarget = null;
            return;
        }
        else if (mouseTarget != currentTarget)
        {
            if (tooltipObject.activeSelf)
            {
                tooltipObject.SetActive(false);
            }
            currentTarget = null;
        }
        // Unscaled time keeps the delay running when the time scale is zero. Moving more than 5
        // pixels restarts the timer but does not hide a tooltip that is already shown.
        if (!currentTarget || (lastMousePos - (Vector2)Input.mousePosition).magnitude > 5)
        {
            currentTarget = mouseTarget;
            startDelayTime = Time.unscaledTime;
            lastMousePos = Input.mousePosition;
        }
        if (!tooltipObject.activeSelf && Time.unscaledTime - startDelayTime > showDelay)
        {
            ShowTooltip(currentTarget, hitTargetPoint);
        }
    }

    public virtual void  ShowTooltip(TooltipText target, Vector3 pos)
    {
        tooltipObject.SetActive(true);
        // Scale is reset to 1 so the text is measured at unit scale. MUI_data.scale is applied
        // only after the background is sized with padding of 0.5 wide and 0.2 tall.
        tooltipObject.transform.localScale = new Vector3(1, 1, 1);
        string txt = Trl.Get(target.text);
        if (target.kbdShortcut != KbdShortcut.None)
        {
            txt += "\n" + Trl.GetFormat("tShortcutLabelFormat", KeyboardShortcuts.GetKeyName(target.kbdShortcut));
        }
        tooltipText.text = txt;
        Vector3 textSz = tooltipText.GetComponent<Renderer>().bounds.size;
        tooltipBkg.transform.localScale = new Vector3(textSz.x + 0.5f, textSz.y + 0.2f, 1);
        tooltipBkg.SendMessage("Calculate");
        tooltipObject.transform.localScale = tooltipObject.transform.localScale * MUI_data.scale;

        // The center is shifted by half the scaled size so the top-left corner sits at pos, then
        // clamped inside the anchors, and later checks win if the box is too big. For example,
        // text 2 by 0.6 at scale 1 gives half sizes 1.25 and 0.4. A hit at (0,0) then centers at
        // (1.25,-0.4), or at x -0.25 if lowerRightAnchor is at x 1.
        pos.z -= 2f;
        pos.x += (textSz.x + 0.5f) * MUI_data.scale / 2;
        pos.y -= (textSz.y + 0.2f) * MUI_data.scale / 2;
        if (pos.x - (textSz.x + 0.5f) * MUI_data.scale / 2 < upperLeftAnchor.transform.position.x)
        {
            pos.x = upperLeftAnchor.transform.position.x + (textSz.x + 0.5f) * MUI_data.scale / 2;
        }
        if (pos.x + (textSz.x + 0.5f) * MUI_data.scale / 2 > lowerRightAnchor.transform.position.x)
        {
            pos.x = lowerRightAnchor.transform.position.x - (textSz.x + 0.5f) * MUI_data.scale / 2;
        }
        if (pos.y + (textSz.y + 0.2f) * MUI_data.scale / 2 > upperLeftAnchor.transform.position.y)
        {
            pos.y = upperLeftAnchor.transform.position.y - (textSz.y + 0.2f) * MUI_data.scale / 2;
        }
        if (pos.y - (textSz.y + 0.2f) * MUI_data.scale / 2 < lowerRightAnchor.transform.position.y)
        {
            pos.y = lowerRightAnchor.transform.position.y + (textSz.y + 0.2f) * MUI_data.scale / 2;
        }
        tooltipObject.transform.position = pos;
    }

    public virtual void  Main()
    {
    }

}
