/*
 * Shows the political-affiliation panel for the player's current area, where the player can buy a
 * letter from the local party or go back to freelancer. OnEnable reads the area's location, takes
 * its party, works out the price, then sets the text, flag and button states. BuyLetter and
 * Freelancer change the home party, raise Flag.updateFlags, update the flag and hide their own
 * button. Each path ends by rebuilding the text through Print.
 */
using Boo.Lang.Runtime;
using System;
using UnityEngine;

[Serializable]
public class ChooseParty : MonoBehaviour
{
	public TextMesh text;

	public GameObject buttonBuy;

	public GameObject buttonFree;

	public Renderer flag;

	public eParty party = eParty.freelancer;

	public int cost = 1000;

	private int[] costP = new int[6]
	{
		0,
		1300,
		2000,
		1500,
		700,
		600
	};

	private Location loc;

	public virtual bool IsBuyActive()
	{
		// Party indexes 1 to 13 may be bought, but only 1 to 5 have an entry in costP.
		return (Player.IsInTown() && loc.type == eLoc.town && Player.homeParty == eParty.freelancer && (int)party > 0 && (int)party < 14 && Player.GetReputation(party) >= Reputation.smuggler && (party != eParty.portugal || !SideQuestsManager.IsLockedPortugalMarque()));
	}

	public virtual void OnEnable()
	{
		loc = Map.GetLocation(Player.area);
		party = loc.party;
		// Parties 1 to 5 cost their costP entry times (2 minus reputation), and other parties cost
		// 1000. For example, party 1 at reputation 0.5 costs 1300 × 1.5 = 1950.
		cost = (((int)party <= 0 || (int)party >= 6) ? 1000 : ((int)((float)costP[(int)party] * (2f - (float)Player.GetReputation(party)))));
		Print(printPrice: true);
		flag.material = Party.GetFlagMaterial(Player.homeParty);
		buttonFree.SetActive(Player.homeParty != eParty.freelancer);
		buttonBuy.SetActive(IsBuyActive());
	}

	public virtual void Print(bool printPrice)
	{
		text.text = Trl.Get("tPoliticsInfo");
		if (Player.homeParty != eParty.freelancer)
		{
			text.text = RuntimeServices.op_Addition(text.text, RuntimeServices.op_Addition("\n\n", Trl.Get("tPoliticsHave")));
		}
		else if (!Player.IsInTown() || party == eParty.player || (Player.IsInTown() && party == eParty.smugglers))
		{
			text.text = RuntimeServices.op_Addition(text.text, RuntimeServices.op_Addition("\n\n", Trl.Get("tPoliticsSailToTown")));
		}
		else if (IsBuyActive() && printPrice)
		{
			text.text = RuntimeServices.op_Addition(text.text, RuntimeServices.op_Addition("\n\n", Trl.GetFormat("tLetterCost", RuntimeServices.op_Addition(string.Empty, cost))));
			if (Player.GetGold() < cost)
			{
				text.text = RuntimeServices.op_Addition(text.text, RuntimeServices.op_Addition("\n", Trl.Get("tPoliticsSailNotMoney")));
			}
		}
		text.SendMessage("TextChanged");
	}

	public virtual void Freelancer()
	{
		Player.SetHomeParty(eParty.freelancer);
		Flag.updateFlags = true;
		buttonFree.SetActive(false);
		flag.material = Party.GetFlagMaterial(eParty.freelancer);
		Print(printPrice: false);
	}

	public virtual void BuyLetter()
	{
		// The cost was set in OnEnable. With too little gold, nothing happens.
		if (Player.GetGold() >= cost)
		{
			Player.AddGold(-cost);
			Player.SetHomeParty(party);
			Flag.updateFlags = true;
			flag.material = Party.GetFlagMaterial(party);
			buttonBuy.SetActive(false);
			Print(printPrice: false);
		}
	}

	public virtual void UpdateFlags()
	{
		Flag.updateFlags = true;
	}

	public virtual void Main()
	{
	}
}
