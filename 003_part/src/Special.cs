using UnityEngine;

/// <summary>
/// The player's special values, one per eSpecial: repair kits, the premium items bought, the rules
/// version the game was started with, the base under siege (its area + 1, 0 = none), the treasure
/// map held (its step, 0 = none) and the chosen flag (0 = own, else a pirate party 22..). Saved as
/// one comma separated line in eSpecial order.
/// </summary>
[System.Serializable]
public class Special
{
	/// <summary>
	/// Rules version of a game started now. Games saved before rules were versioned read 0.
	/// </summary>
	public static int currentGameRulesVersion = 1;

	protected EncodedInt[] values;

	public Special()
	{
		values = new EncodedInt[(int)eSpecial.num];
		for (int i = 0; i < values.Length; i++)
			values[i] = (EncodedInt)0;
	}

	public virtual int Get(eSpecial s)
	{
		return values[(int)s].getValue();
	}

	public virtual void Set(eSpecial s, int val)
	{
		values[(int)s] = (EncodedInt)val;
	}

	public virtual void AddRepairKit(int num)
	{
		Set(eSpecial.repairKit, Mathf.Max(0, Get(eSpecial.repairKit) + num));
	}

	public virtual int GetRepairKitCount()
	{
		return Get(eSpecial.repairKit);
	}

	public virtual int GetGameRulesVersion()
	{
		return Get(eSpecial.gameRulesVersion);
	}

	public virtual bool HasPremiumTowns() { return Get(eSpecial.premiumTowns) != 0; }
	public virtual void SetPremiumTowns() { Set(eSpecial.premiumTowns, 1); }

	public virtual bool HasPremiumHouses() { return Get(eSpecial.premiumHouses) != 0; }
	public virtual void SetPremiumHouses() { Set(eSpecial.premiumHouses, 1); }

	public virtual bool HasBaseFort() { return Get(eSpecial.baseFort) != 0; }
	public virtual void SetBaseFort() { Set(eSpecial.baseFort, 1); }

	public virtual bool HasRemovedAds() { return Get(eSpecial.removedAds) != 0; }
	public virtual void SetRemovedAds() { Set(eSpecial.removedAds, 1); }

	public virtual bool HasPremiumCustomization() { return Get(eSpecial.premiumCustomization) != 0; }
	public virtual void SetPremiumCustomization() { Set(eSpecial.premiumCustomization, 1); }

	public virtual bool HasPremiumGiftGiver() { return Get(eSpecial.premiumGiftGiver) != 0; }
	public virtual void SetPremiumGiftGiver() { Set(eSpecial.premiumGiftGiver, 1); }

	public virtual bool HasPremiumClanLeader() { return Get(eSpecial.premiumClanLeader) != 0; }
	public virtual void SetPremiumClanLeader() { Set(eSpecial.premiumClanLeader, 1); }

	/// <summary>
	/// The values in eSpecial order, for example "5,1,0,0,1,0,...".
	/// </summary>
	public virtual string GetSaveString()
	{
		string str = string.Empty;
		for (int i = 0; i < values.Length; i++)
		{
			if (i > 0)
				str += ",";
			str += values[i].getValue();
		}
		return str;
	}

	/// <summary>
	/// Reads the values written by GetSaveString. A shorter line (an older save) leaves the missing
	/// values at 0; int.Parse throws on a malformed number.
	/// </summary>
	public virtual void LoadFromString(string str)
	{
		string[] s = str.Split(',');
		for (int i = 0; i < values.Length; i++)
			values[i] = (EncodedInt)(i < s.Length ? int.Parse(s[i]) : 0);
	}
}
