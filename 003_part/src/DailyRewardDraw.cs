using UnityEngine;

/// <summary>
/// The daily reward scene, loaded by DailyReward.OnClickDailyReward once the reward is claimed: one
/// of the three rewards that DailyReward keeps for the next game (gold, skill points or repair kits)
/// is drawn and stored with DailyReward.Save, and the main menu is loaded again.
/// </summary>
[System.Serializable]
public class DailyRewardDraw : MonoBehaviour
{
	public int gold = 500;
	public int skillPoints = 1;
	public int repairKits = 2;

	public virtual void Start()
	{
		// A reward that no game scene has granted yet is kept.
		DailyReward.Load();
		int draw = Random.Range(0, 3);
		if (draw == 0) DailyReward.rewardGold += gold;
		else if (draw == 1) DailyReward.rewardSkillPoint += skillPoints;
		else DailyReward.rewardRepairKit += repairKits;
		DailyReward.Save();
		LoadingLevel.LoadLevel(LoadingLevel.levelMainMenu, false);
	}
}
