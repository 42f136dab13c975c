/*
 * Decides whether a daily reward is available by comparing local time with the previous claim time
 * stored in ObscuredPrefs. It drives a menu label and a click that claims the reward and loads the
 * reward level. InitializeDailyReward fills the shared static state that HaveDailyReward,
 * SetDailyRewardCurrent and Start read. Start clears the initialized flag, so each scene load
 * recomputes availability. On the first launch the code only records the date, and no reward is
 * evaluated until a later calendar day. Reward amounts are kept separately in PlayerPrefs through
 * Save, Load and Clear.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Runtime.CompilerServices;
using Boo.Lang.Runtime;

[System.Serializable]
public class DailyReward : MonoBehaviour
{
	protected static bool dailyRewardInitialized;
	protected static bool haveDailyReward;
	protected static DateTime minAllowedDate;
	protected static bool firstCheckDateNotShow;
	public static int rewardSkillPoint;
	public static int rewardRepairKit;
	public static int rewardGold;
	
	public static int dailyRewardBonusDays;
	public static int dailyReward1dayGold;
    
    public TextMesh rewardInfoText;

	[System.NonSerialized]
	protected static string dailyRewardPrev = string.Empty;
	
	public static void InitializeDailyReward()
	{
		if (dailyRewardInitialized) return;
		dailyRewardInitialized = true;
		
		DateTime curDate = DateTime.Now;
		string tmp = GetFirstCheckDate();
		if (tmp.Length == 0)
		{
			firstCheckDateNotShow = true;
			SetFirstCheckDate(curDate.ToString("s"));
		}
		else
		{
			DateTime firstCheckDate = DateTime.Parse(tmp);
			// Still on the day of the first recorded check, so the reward timing is skipped and
			// Start shows no countdown.
			if ((curDate - firstCheckDate).Days <= 0 && firstCheckDate.Day == curDate.Day) firstCheckDateNotShow = true;
			else
			{
				DateTime prevDate = new DateTime();
				dailyRewardPrev = GetDailyRewardPrev();
				if (dailyRewardPrev.Length > 0) prevDate = DateTime.Parse(dailyRewardPrev);
				else prevDate = curDate.AddDays(-1);
			
				DateTime startDate = new DateTime(prevDate.Year, prevDate.Month, prevDate.Day, 0,0,0, 0);
			
				minAllowedDate = prevDate;
				if ((curDate - prevDate).Hours >= 24) minAllowedDate = curDate;
				else
				if (curDate.DayOfWeek == DayOfWeek.Saturday || curDate.DayOfWeek == DayOfWeek.Sunday)
				{
					// Weekend example: a claim at 10:00 unlocks at 16:00 that day, one at 14:00
					// unlocks at 23:00, and one at 18:00 unlocks at 06:00 next day (start of day
					// plus 30 hours).
					if (prevDate.Hour < 11) minAllowedDate = startDate.AddHours(16);
					else
					if (prevDate.Hour < 16) minAllowedDate = startDate.AddHours(23);
					else minAllowedDate = startDate.AddHours(30);
				}
				else
				{
					// Weekday example: a claim at 09:00 unlocks at 20:00 that day, and one at
					// 13:00 unlocks at 07:00 next day.
					if (prevDate.Hour < 11) minAllowedDate = startDate.AddHours(20);
					else minAllowedDate = startDate.AddHours(31);
				}
			
				if (curDate > minAllowedDate) 
				{
					haveDailyReward = true;
					// This only holds the new claim time in memory; SetDailyRewardCurrent stores
					// it once the reward is actually taken.
					dailyRewardPrev = curDate.ToString("s");
				}
				else haveDailyReward = false;
			}
		}
	}
	
	public static bool HaveDailyReward()
	{
		InitializeDailyReward();
		return haveDailyReward;
	}
	
	public static void SetDailyRewardCurrent()
	{
		if (!HaveDailyReward()) return;
		haveDailyReward = false;
		SetDailyRewardPrev(dailyRewardPrev);
	}

	static string GetDailyRewardPrev()
	{
		if (ObscuredPrefs.HasKey("DailyReward_Prev"))
		{
			return ObscuredPrefs.GetString("DailyReward_Prev");
		}
		return string.Empty;
	}

	static void SetDailyRewardPrev(string val)
	{
		ObscuredPrefs.SetString("DailyReward_Prev", val);
	}
	
	static string GetFirstCheckDate()
	{
		if (ObscuredPrefs.HasKey("DailyReward_FirstTime"))
		{
			return ObscuredPrefs.GetString("DailyReward_FirstTime");
		}
		return string.Empty;
	}

	static void SetFirstCheckDate(string val)
	{
		ObscuredPrefs.SetString("DailyReward_FirstTime", val);
	}
	
	
	public static bool HaveDailyRewardBonus()
	{	
		return false;
	}
	
	public static int GetDailyRewardValue()
	{
		return 0;
	}
	
	public static int ConsumeDailyReward()
	{
		return 0;
	}
	
	public virtual void Start()
	{
		// Forces InitializeDailyReward to recompute from the stored dates on every scene load.
		dailyRewardInitialized = false;
		
		InitializeDailyReward();
		
		// With a label outside the first-check day, it shows either the claim prompt or a
		// countdown; otherwise the object is hidden when there is no reward.
		if (rewardInfoText && !firstCheckDateNotShow)
        if (HaveDailyReward()) rewardInfoText.text = Trl.Get("tMMDailyReward");
        else
		{
            // Minutes are zero-padded, so 3 hours 5 minutes left is passed as 3 and 05.
            TimeSpan span = minAllowedDate - DateTime.Now;
            rewardInfoText.text = Trl.GetFormat("tDailyRewardTimeLeftFormat",
				(span.Hours).ToString(), (span.Minutes < 10 ? RuntimeServices.op_Addition("0", span.Minutes.ToString()) : span.Minutes.ToString()));
		}
        else if (!HaveDailyReward()) gameObject.SetActive(false);
	}
	
	public virtual void OnClickDailyReward()
	{
		if (!HaveDailyReward()) return;
		GameAnalytics.LogAnalyticsEvent("DailyReward","Taken","Taken",1);
		SetDailyRewardCurrent();
		
		LoadingLevel.LoadLevel("DailyReward", false);
	}
	
	
	public static void Save()
	{
		// The keys DR1 to DR3 hold gold, skill points and repair kits; Load reads 0 for any key
		// never saved.
		PlayerPrefs.SetInt("DR1", rewardGold);
		PlayerPrefs.SetInt("DR2", rewardSkillPoint);
		PlayerPrefs.SetInt("DR3", rewardRepairKit);
		PlayerPrefs.Save();
	}
	
	public static void Load()
	{
		rewardGold = PlayerPrefs.GetInt("DR1");
		rewardSkillPoint = PlayerPrefs.GetInt("DR2");
		rewardRepairKit = PlayerPrefs.GetInt("DR3");
	}
	
	public static void Clear()
	{
		rewardRepairKit = 0;
		rewardSkillPoint = 0;
		rewardGold = 0;
		
		PlayerPrefs.DeleteKey("DR1");
		PlayerPrefs.DeleteKey("DR2");
		PlayerPrefs.DeleteKey("DR3");
		PlayerPrefs.Save();

	}

	public virtual void Main() {}
}
