/*
 * Lets the player trade skill points for repair kits, gold or one ruby. Rates are set on each
 * enable, the ruby rate from config; every trade checks the balance, spends, raises the change
 * counter and redraws.
 */
using UnityEngine;

[AddComponentMenu("Windows/Window_UI_change_SP")]
public class Window_UI_change_SP : MonoBehaviour {


	private int rateRK = 5, rateGold = 1000, rateSkills4Rubin = 5;
	public GameObject groupRubinExchange;
	public TextMesh[] text;
	
	
	// Use this for initialization
	public void OnEnable() 
	{
        if (GameConfig.HaveConfigValue("ExchangeRateSkills4Rubin")) rateSkills4Rubin = GameConfig.GetConfigValueAsInt("ExchangeRateSkills4Rubin");
        // A configured ruby rate of 0 hides the ruby exchange controls.
        if (rateSkills4Rubin == 0) groupRubinExchange.SetActive(false);

		// Kit rate is 4 to 6 and gold 900 to 1500; e.g. area 2, day 5 gives 4+(7%3)=5 kits, and
		// hour 10 gives 900+3*100=1200 gold.
		rateRK = 4 + ((Player.area + Player.day) %3);
		rateGold = 900 + ((Player.hour)%7)*100;
		
		UpdateTexts();
	}

	/// <summary>
	/// The text array needs at least seven entries in this order: skill points, kits, gold, the
	/// three rates, then rubies.
	/// </summary>
	public void UpdateTexts()
	{
		text[0].text = ""+Player.GetSkillPoints();
		text[1].text = ""+Player.special.GetRepairKitCount();
		text[2].text = ""+Player.GetGold();

		text[3].text = ""+rateRK;
		text[4].text = ""+rateGold;
        text[5].text = "" + rateSkills4Rubin;

		text[6].text = "" + Player.GetRubyCount();
	}

	public void ChangeForRK()
	{
		if ( Player.GetSkillPoints() < 1 ) return;
		Player.AddSkillPoints(-1);
		Player.special.AddRepairKit(rateRK);

		Player.RaiseChangesCounter();

		// Each trade lowers the rate until it reaches 2, so repeated trades in one opening yield
		// less.
		if ( rateRK > 2) --rateRK;  // evil HACK

		UpdateTexts();
	}

	public void ChangeForGold()
	{
		if ( Player.GetSkillPoints() < 1 ) return;
		Player.AddSkillPoints(-1);
		Player.AddGold(rateGold);

		Player.RaiseChangesCounter();

		// The gold rate falls by 100 per trade and stops at 500.
		if ( rateGold > 500) rateGold -= 100;  // evil HACK

		UpdateTexts();
	}

	public void ChangeForRubin()
	{
        if (Player.GetSkillPoints() < rateSkills4Rubin) return;
        Player.AddSkillPoints(-rateSkills4Rubin);
        Player.AddRubiesFromOtherSource(1);

		Player.RaiseChangesCounter();

		UpdateTexts();
	}
}
