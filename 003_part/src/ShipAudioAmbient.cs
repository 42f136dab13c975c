/*
 * Plays ambient ship sounds around the player's ship: creaks, wind or storm, water splashes,
 * seagulls and a sail-opening sound. Awake registers the single static instance and checks once
 * whether the multiplayer battleships mode is active; in that mode Update does nothing. Otherwise
 * Update moves the object to the ship each frame and, every 0.5 to 1.5 unscaled seconds, runs the
 * wind, seagull and water checks, which each keep their own timers. Volumes come from the ambient
 * and seagull settings sliders and are read fresh on each check.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class ShipAudioAmbient : MonoBehaviour
{
    public AudioClip[] clipCreek;
    public AudioClip[] clipSeagulls;
    public AudioClip[] clipSailsOn;
    public AudioSource windAudio;
    public AudioSource stormAudio;
    public AudioSource waterAudio;
    public AudioSource seagullsAudio;
    public AudioSource sailsOnAudio;
    private AudioSource asrc;
    [NonSerialized]
    public static ShipAudioAmbient instance;
    private float time;
    private Vector3 offset;
    private Ship ship;
    private bool battleshipsMinigame;
    private float wTime;
    private float sTime;

    public virtual void Awake()
    {
        // The static OpenSails entry point depends on this reference, so it does nothing until
        // Awake has run.
        instance = this;
        asrc = GetComponent<AudioSource>();
        if (MultiplayerGame.instance && MultiplayerGame.instance.GetGameConfig().gameType == eMultiGameType.eMultiGameTypeBattleships)
        {
            battleshipsMinigame = true;
        }
    }

    public virtual void Start()
    {
        // Detaching from the parent means the parent's rotation no longer carries this object
        // along, so only Update's placement applies.
        transform.parent = null;
    }

    public virtual void Update()
    {
        if (battleshipsMinigame)
        {
            return;
        }

        ship = ShipControl.GetShip();
        if (!ship)
        {
            return;
        }

        transform.position = ship.transform.position + offset;
        // Unscaled time keeps these checks running even when the game's time scale is zero.
        if (!(time > Time.unscaledTime))
        {
            UpdateWind();
            UpdateSeaguls();
            UpdateWaterSplash();
            time = Time.unscaledTime + UnityEngine.Random.Range(0.5f, 1.5f);
            if (MUI_data.Get(eCheck.EC_AMBIENT_SOUND))
            {
                if (CameraMovement.FirstPersonMode() && !asrc.isPlaying)
                {
                    // The integer overload of Random.Range excludes its maximum, so x falls in
                    // -5..4 and z in -15..-1 around the ship.
                    offset = new Vector3(UnityEngine.Random.Range(-5, 5), 2, UnityEngine.Random.Range(-15, 0));
                    asrc.volume = MUI_data.GetFloat(eSlider.ES_AMBIENT_SOUND);
                    asrc.pitch = UnityEngine.Random.Range(0.95f, 1.1f);
                    // The exclusive upper bound keeps the index within the clip array.
                    asrc.clip = clipCreek[UnityEngine.Random.Range(0, clipCreek.Length)];
                    asrc.Play();
                }
            }
        }
    }

    public virtual void UpdateWind()
    {
        if (MUI_data.Get(eCheck.EC_AMBIENT_SOUND))
        {
            // A storm sends the full ambient share to the storm source and mutes the wind; calm
            // weather does the reverse.
            float value = !Weather.storm ? 0f : 1.0f;
            // For example, a slider value of 1 gives f = 0.2, so the active source plays at 0.2. A
            // value of 0.4 gives 0.08, which is under the 0.1 threshold, so neither source plays.
            float f = MUI_data.GetFloat(eSlider.ES_AMBIENT_SOUND) * 0.2f;
            if (windAudio.volume != f * (1f - value))
            {
                windAudio.volume = f * (1f - value);
            }

            if (!windAudio.isPlaying && !(windAudio.volume <= 0.1f))
            {
                windAudio.Play();
            }
            else if (windAudio.isPlaying && !(windAudio.volume >= 0.1f))
            {
                windAudio.Stop();
            }

            if (stormAudio.volume != f * value)
            {
                stormAudio.volume = f * value;
            }

            if (!stormAudio.isPlaying && !(stormAudio.volume <= 0.1f))
            {
                stormAudio.Play();
            }
            else if (stormAudio.isPlaying && !(stormAudio.volume >= 0.1f))
            {
                stormAudio.Stop();
            }
        }
        else
        {
            if (windAudio.isPlaying)
            {
                windAudio.Stop();
            }

            if (stormAudio.isPlaying)
            {
                stormAudio.Stop();
            }
        }
    }

    public virtual void UpdateWaterSplash()
    {
        if (!(wTime > Time.unscaledTime))
        {
            // The water check runs at most every 1.1 seconds, and the splash sound only plays
            // above speed 2.
            wTime = Time.unscaledTime + 1.1f;
            if (MUI_data.Get(eCheck.EC_AMBIENT_SOUND) && ship && !(ship.GetSpeed() <= 2f))
            {
                float f = MUI_data.GetFloat(eSlider.ES_AMBIENT_SOUND);
                if (waterAudio.volume != f)
                {
                    waterAudio.volume = f;
                }

                if (!waterAudio.isPlaying)
                {
                    waterAudio.Play();
                }
            }
            else if (waterAudio.isPlaying)
            {
                waterAudio.Stop();
            }
        }
    }

    public virtual void UpdateSeaguls()
    {
        if (!(sTime > Time.unscaledTime))
        {
            // Seagull calls are spaced 3.3 to 8.5 seconds apart, and a call that is still playing
            // is never cut off.
            sTime = Time.unscaledTime + UnityEngine.Random.Range(3.3f, 8.5f);
            if (!Seagull.CantFly() && MUI_data.Get(eCheck.EC_SEAGULLS_SOUND) && MUI_data.GetFloat(eSlider.ES_SEAGULLS_SOUND) >= 0.1f && !seagullsAudio.isPlaying)
            {
                // The source is placed 500 units up, at a random spot between -200 and 199 on each
                // horizontal axis, relative to its parent.
                seagullsAudio.transform.localPosition = new Vector3(UnityEngine.Random.Range(-200, 200), 500f, UnityEngine.Random.Range(-200, 200));
                seagullsAudio.volume = MUI_data.GetFloat(eSlider.ES_SEAGULLS_SOUND) * 0.5f;
                seagullsAudio.pitch = UnityEngine.Random.Range(0.97f, 1.03f);
                seagullsAudio.clip = clipSeagulls[UnityEngine.Random.Range(0, clipSeagulls.Length)];
                seagullsAudio.Play();
            }
        }
    }

    public static void OpenSails()
    {
        // Nothing plays if ambient sound is disabled or no instance has registered.
        if (MUI_data.Get(eCheck.EC_AMBIENT_SOUND) && instance)
        {
            instance.OpenSailsInt();
        }
    }

    public virtual void OpenSailsInt()
    {
        // A sail sound that is still playing is not restarted.
        if (!sailsOnAudio.isPlaying)
        {
            sailsOnAudio.volume = MUI_data.GetFloat(eSlider.ES_AMBIENT_SOUND);
            sailsOnAudio.clip = clipSailsOn[UnityEngine.Random.Range(0, clipSailsOn.Length)];
            sailsOnAudio.Play();
        }
    }

    public virtual void Main()
    {
    }
}
