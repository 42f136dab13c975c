/*
 * Keeps one persistent analytics component whose on/off setting is stored in PlayerPrefs as an
 * opt-out key, where a missing key counts as enabled. Awake reads that setting, keeps the first
 * enabled instance across scene loads and destroys every other copy, so no instance exists while
 * analytics are off. The mission Log methods pass fixed category and action strings to
 * LogAnalyticsEvent, which acts only when an instance exists and its flag is set. EnableAnalytics
 * updates both the stored key and any live instance's flag.
 */
using UnityEngine;
using System;

[Serializable]
public class GameAnalytics : MonoBehaviour
{
	[NonSerialized]
	static public GameAnalytics instance;

    protected bool analyticsEnabled;

    protected float startTime;

    public static bool AreEnabledAnalytics()
    {
        // A stored 0 means enabled; any other stored value means disabled.
        return PlayerPrefs.HasKey("GoogleAnalyticsDisabled") ? PlayerPrefs.GetInt("GoogleAnalyticsDisabled") == 0 : true; 
    }

    public static void EnableAnalytics(bool enable)
    {
        if (enable)
            PlayerPrefs.SetInt("GoogleAnalyticsDisabled", 0);
        else
            PlayerPrefs.SetInt("GoogleAnalyticsDisabled", 1);

        // Enabling later does not bring back an instance that Awake already destroyed.
        if (instance)
            instance.analyticsEnabled = enable;
    }

    public void Awake()
    {
        analyticsEnabled = AreEnabledAnalytics();
        if (instance == null && analyticsEnabled)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
			Destroy(this.gameObject);
    }

    public void Start()
    {
        // LogApplicationExit subtracts this baseline from Time.time to get the session length in
        // seconds.
        startTime = Time.time;
    }

    public void Update()
    {
    }

    public static void LogApplicationExit()
    {
        if (instance && instance.analyticsEnabled)
        {
            float time = Time.time-instance.startTime;
        }
    }

    public static void LogMissionStarted(string type)
    {
        LogAnalyticsEvent("Gameplay", "MissionStarted", type, 1);
    }

    public static void LogMissionVictory(string type)
    {
        LogAnalyticsEvent("Gameplay", "MissionVictory", type, 1);
    }

    public static void LogMissionDefeat(string type)
    {
        LogAnalyticsEvent("Gameplay", "MissionDefeat", type, 1);
    }

    public static void LogMissionDraw(string type)
    {
        LogAnalyticsEvent("Gameplay", "MissionDraw", type, 1);
    }

    public static void LogAnalyticsEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        if (instance && instance.analyticsEnabled)
        {
        }
    }

}
