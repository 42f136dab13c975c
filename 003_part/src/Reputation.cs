/*
 * Fills sixteen paired text and progress-bar slots with the player's reputation each time the
 * object is enabled. Slots 0–4 and 8–15 show party ranks from GetText, and slots 8–15 fall back to
 * a placeholder when a party is unavailable. Slots 5–7 show smuggler, ferry and captain standing
 * with percentage price modifiers.
 */
using UnityEngine;

public class Reputation : MonoBehaviour
{

	public TextMesh[] text;
	public Renderer[] progress;

	/// <summary>
	/// Rank thresholds compared with strict greater-than in GetText, so a reputation of exactly
	/// 0.75 ranks as sailor, not merchant.
	/// </summary>
	static public float pirate = 0.01f;
	static public float smuggler = 0.2f;
	static public float sailor = 0.4f;
	static public float merchant = 0.75f;
	static public float nobleMerchant = 0.93f;

	public void OnEnable()
	{
		PrintOverview();
	}

	public void PrintOverview()
	{
		for (var i=0; i < 5; i++)
		{
			var party = (eParty) (i+1);
			text[i].text = Trl.Get("tReputation_"+party)+":  " + GetText(party);
			// Sent after every text assignment so listeners on the label can react to the new
			// string.
			text[i].gameObject.SendMessage("TextChanged");
			var p = Player.GetReputation(party);
			progress[i].material.SetFloat("_progress", p);
		}

		// Smuggler
		var rep = Player.GetReputationSmuggler();
		// Turns a price multiplier into a signed percent, truncated toward zero: 1.25 gives 25.
		var discount = (int) ( ( Player.SmugglerPriceMul() - 1) * 100 );
		text[5].text = Trl.GetFormat("tReputationSmugglers",string.Empty+discount);
		text[5].gameObject.SendMessage("TextChanged");
		progress[5].material.SetFloat("_progress", rep);

		// Ferry
		rep = Player.GetReputationFerry();
		discount = (int) ( ( Player.FerryPriceMul() - 1) * 100 );
		text[6].text = Trl.GetFormat("tReputationFerry",string.Empty+discount);
		text[6].gameObject.SendMessage("TextChanged");
		progress[6].material.SetFloat("_progress", rep);

		// Captain
		rep = Player.GetReputationCaptain();
		var price = Player.HirePrice();
		// Same percent form as above, written as 100*mul-100.
		discount = (int) (100*Player.HireCrewMul()-100);
		text[7].text = Trl.GetFormat("tReputationCaptain",string.Empty+price, string.Empty+discount);
		text[7].gameObject.SendMessage("TextChanged");
		progress[7].material.SetFloat("_progress", rep);

		for (var i=8; i < 16; i++)
		{
			// Maps slot 8 to party 6 through slot 15 to party 13.
			var party = (eParty) (i-8+6);
			if (Party.IsAvailable(party))
			{
				text[i].text = Trl.Get("tReputation_"+party)+":  " + GetText(party);
				var p = Player.GetReputation(party);
				progress[i].material.SetFloat("_progress", p);
			}
			else
			{
				// The placeholder key is built from the slot index, so slot 8 reads "tAvailable8",
				// and the bar is zeroed.
				text[i].text = Trl.Get("tReputation_"+party)+":  " + Trl.Get("tAvailable"+i);
				progress[i].material.SetFloat("_progress", 0);
			}
			text[i].gameObject.SendMessage("TextChanged");
		}
	}

	static public string GetText(eParty p)
	{
		var rep = Player.GetReputation(p);
		var text = string.Empty;
		if (rep > nobleMerchant)
			text += Trl.Get("tReputationNobleMerchant");
		else if (rep > merchant)
			text += Trl.Get("tReputationMerchant");
		else if (rep > sailor)
			text += Trl.Get("tReputationSailor");
		else if (rep > smuggler)
			text += Trl.Get("tReputationSmuggler");
		else
			text += Trl.Get("tReputationPirate");
		return text;
	}
}
