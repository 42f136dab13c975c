/*
 * Shows a compass hint for at most six seconds, and hides it at start once PlayerPrefs records
 * three showings. Half a second in, one showing is counted, but only when Player.task is at least
 * 16.
 */
using UnityEngine;

[System.Serializable]
public class TooltipShowCompass : MonoBehaviour
{
    protected float timeStart;
    protected bool  increasedCount;
    public virtual int  GetShowCount()
    {
        if (!PlayerPrefs.HasKey("TooltipShowCompass"))
        {
            return 0;
        }
        return PlayerPrefs.GetInt("TooltipShowCompass");
    }

    public virtual void  IncreaseShowCount()
    {
        PlayerPrefs.SetInt("TooltipShowCompass", GetShowCount() + 1);
    }

    public virtual void  Start()
    {
        if (GetShowCount() >= 3)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            timeStart = Time.time;
        }
    }

    /// <summary>
    /// Deactivates the whole object whenever this component is disabled.
    /// </summary>
    public virtual void  OnDisable()
    {
        this.gameObject.SetActive(false);
    }

    public virtual void  Update()
    {
        // increasedCount keeps counting to once per component lifetime.
        if (!increasedCount && Time.time - timeStart > 0.5f)
        {
            increasedCount = true;
            if (Player.task >= 16)
            {
                IncreaseShowCount();
            }
        }
        if (Time.time - timeStart > 6)
        {
            this.gameObject.SetActive(false);
        }
    }

    public virtual void  Main()
    {
    }

}
