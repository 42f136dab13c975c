/*
 * Controls game speed through Time.timeScale. ChangeTime cycles between 1x and a fast speed: 5x in
 * the open world, or the lower low-fps speed when the frame rate is poor, and 3x elsewhere. Pause
 * toggles to 0 and back. StepFPS measures real frames per second into a counter that also demotes
 * a running 5x. UpdateMaterial refreshes the speed and pause buttons and related UI after each
 * change. The object destroys itself in multiplayer and in a base or town, and SteamManager's
 * overlay event pauses and resumes play.
 */
using System;

[Serializable]
public class TimeManager : UnityEngine.MonoBehaviour
{
    public UnityEngine.Material x1;
    public UnityEngine.Material x2;
    public UnityEngine.Material x0;
    public UnityEngine.Material pauseOff;
    public UnityEngine.Material pauseOn;
    public ShowGameCondition[] updateGameConditions;
    public UnityEngine.GameObject pauseButton;
    protected bool pausedBySteamOverlay;
    protected float timeScaleBeforeSteamOverlay;
    /// <summary>
    /// Starts at 1, so resuming from a pause that Pause did not set returns to normal speed.
    /// </summary>
    protected float timeScaleBeforePause = 1;
    [NonSerialized]
    public static float x3speed = 3;
    [NonSerialized]
    public static float x5speed = 5;
    [NonSerialized]
    public static float x5speed_lowfps = 4;
    private float timeSum;
    private int framesCnt;
    /// <summary>
    /// Low-frame-rate score from 0 to 10. It rises by 1 after each slow second and falls by 2 after
    /// each other second, and values of 5 or more count as low.
    /// </summary>
    private int lowFPSframesNow;
    [NonSerialized]
    public static int lowFPSlimit = 13;

    public TimeManager()
    {
    }

    public virtual void Start()
    {
        if (MultiplayerGame.instance)
        {
            // In multiplayer the game config may set 2x speed before the object is destroyed, and
            // the scale stays set.
            if (MultiplayerGame.instance.GetGameConfig() != null && MultiplayerGame.instance.GetGameConfig().speed2x) UnityEngine.Time.timeScale = 2f;
            UnityEngine.Object.Destroy(this.gameObject);
        }
        else
        {
            UnityEngine.Time.timeScale = 1;
            UpdateMaterial();
        }
    }

    public virtual void OnEnable()
    {
        // Adding on enable and removing on disable keeps one subscription. Removal works with a
        // new delegate because delegates for the same method and target compare equal.
        if (Platform.steam && SteamManager.Initialized) SteamManager.overlayActivated += new SteamManager.BoolEvent(this.OnSteamOverlayActivatedEvent);
        UpdateMaterial();
    }

    public virtual void OnDisable()
    {
        if (Platform.steam && SteamManager.Initialized) SteamManager.overlayActivated -= new SteamManager.BoolEvent(this.OnSteamOverlayActivatedEvent);
    }

    public virtual void Pause()
    {
        if (UnityEngine.Time.timeScale != 0)
        {
            // Pausing is refused during a fade, but resuming is not.
            if (MUI_Fade.IsFading()) return;
            timeScaleBeforePause = UnityEngine.Time.timeScale;
            UnityEngine.Time.timeScale = 0;
            Message.Show(Trl.Get("tTimePaused"), 1f);
        }
        else
        {
            UnityEngine.Time.timeScale = timeScaleBeforePause;
            // The resume message lasts longer at higher speeds: 3 at 1x, 9 at 3x and 15 at 5x or
            // the low-fps speed.
            if (timeScaleBeforePause == 1f)
                Message.Show(Trl.GetFormat("tTimeX", "1"), 3f);
            else if (timeScaleBeforePause == x3speed)
                Message.Show(Trl.GetFormat("tTimeX", "3"), 9f);
            else if (timeScaleBeforePause == x5speed || timeScaleBeforePause == x5speed_lowfps)
                Message.Show(Trl.GetFormat("tTimeX", "5"), 15f);
        }
        UpdateMaterial();
    }

    public virtual void ChangeTime()
    {
        // A paused game resumes first, then the speed cycle applies. For example, paused at 3x
        // becomes 3, then 1, and both messages show.
        if (UnityEngine.Time.timeScale == 0)
        {
            UnityEngine.Time.timeScale = timeScaleBeforePause;
            if (timeScaleBeforePause == 1f)
                Message.Show(Trl.GetFormat("tTimeX", "1"), 3f);
            else if (timeScaleBeforePause == x3speed)
                Message.Show(Trl.GetFormat("tTimeX", "3"), 9f);
            else if (timeScaleBeforePause == x5speed || timeScaleBeforePause == x5speed_lowfps)
                Message.Show(Trl.GetFormat("tTimeX", "5"), 15f);
        }

        if (UnityEngine.Time.timeScale != 1f)
        {
            UnityEngine.Time.timeScale = 1f;
            Message.Show(Trl.GetFormat("tTimeX", "1"), 3f);
        }
        else if (OpenWorld.Active())
        {
            // Going fast while the score is already low picks the low-fps speed directly.
            if (lowFPSframesNow >= 5)
            {
                UnityEngine.Time.timeScale = x5speed_lowfps;
                UnityEngine.Debug.Log("TimeManager low fps -> timeScale lowered");
            }
            else UnityEngine.Time.timeScale = x5speed;
            Message.Show(Trl.GetFormat("tTimeX", "5"), 15f);
        }
        else
        {
            UnityEngine.Time.timeScale = x3speed;
            Message.Show(Trl.GetFormat("tTimeX", "3"), 9f);
        }
        UpdateMaterial();
    }

    public virtual void Update()
    {
        StepFPS();

        // A running 5x drops to the low-fps speed once the score reaches 5, and stays there until
        // the player changes speed.
        if (lowFPSframesNow >= 5 && UnityEngine.Time.timeScale == x5speed)
        {
            UnityEngine.Time.timeScale = x5speed_lowfps;
            UnityEngine.Debug.Log("TimeManager low fps -> timeScale lowered");
        }

        if (KeyboardShortcuts.GetKeyDown(KbdShortcut.SetGameSpeed) && !MultiplayerGame.instance)
            ChangeTime();

        if (KeyboardShortcuts.GetKeyDown(KbdShortcut.Pause) && !MultiplayerGame.instance)
            this.Pause();

        // The object removes itself once the player is in a base or town.
        if (Player.IsInBaseOrTown()) UnityEngine.Object.Destroy(this.gameObject);
    }

    public virtual void StepFPS()
    {
        if (UnityEngine.Time.timeScale == 0)
        {
            // While paused the measurement starts over, so a pause does not count as a slow
            // second.
            timeSum = 0;
            framesCnt = 0;
            return;
        }
        // Dividing by timeScale turns scaled time back into real time. At 5x, deltaTime 0.25 adds
        // 0.05.
        timeSum = timeSum + UnityEngine.Time.deltaTime / UnityEngine.Time.timeScale;
        framesCnt++;

        if (timeSum >= 1)
        {
            int framesPerSec = framesCnt;
            // Subtracting 1 rather than zeroing carries the overshoot into the next second.
            timeSum = timeSum - 1;
            framesCnt = 0;
            // For example, a score of 4 and a 12-frame second give 5, while a good second from 4
            // gives 2.
            if (framesPerSec <= lowFPSlimit) lowFPSframesNow = global::UnityEngine.Mathf.Min (lowFPSframesNow + 1, 10); else lowFPSframesNow = global::UnityEngine.Mathf.Max (lowFPSframesNow - 2, 0);
        }
    }

    public virtual void UpdateMaterial()
    {
        // While paused, the speed before the pause decides the icon, so any speed above 1 shows
        // x2.
        float tScale = UnityEngine.Time.timeScale != 0 ? UnityEngine.Time.timeScale : timeScaleBeforePause;

        if (!(tScale <= 1))
            GetComponent<UnityEngine.Renderer>().material = x2;
        else GetComponent<UnityEngine.Renderer>().material = x1;

        if (pauseButton)
            if (UnityEngine.Time.timeScale == 0) pauseButton.GetComponent<UnityEngine.Renderer>().material = pauseOn; else pauseButton.GetComponent<UnityEngine.Renderer>().material = pauseOff;

        if (updateGameConditions != null)
        {
            for (int i = 0; i < updateGameConditions.Length; i++)
            {
                updateGameConditions[i].UpdateShow(false);
            }
        }

        if (ShipControl.Instance()) ShipControl.Instance().UpdateSailsUIPos();
    }

    public virtual void OnSteamOverlayActivatedEvent(bool active)
    {
        // Overlay pausing is skipped in a base or town and in multiplayer.
        if (Player.IsInBaseOrTown() || MultiplayerGame.instance) return;

        if (active)
        {
            if (UnityEngine.Time.timeScale > 0)
            {
                pausedBySteamOverlay = true;
                timeScaleBeforeSteamOverlay = UnityEngine.Time.timeScale;
                UnityEngine.Time.timeScale = 0;
            }
        }
        else if (pausedBySteamOverlay)
        {
            pausedBySteamOverlay = false;
            UnityEngine.Time.timeScale = timeScaleBeforeSteamOverlay;
        }
        UpdateMaterial();
    }

    public virtual void Main()
    {
    }
}
