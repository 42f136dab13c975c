using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The table of ship types, read once from Resources/ShipData.txt into ShipDataElement components
/// on one kept GameObject, with the stats, prices, kinds, names, tiers and pickers the game asks
/// of it. A type id is eShipType * 100 + variant.
/// </summary>
[Serializable]
public class ShipData
{
	/// <summary>
	/// The tier of the premium ships, above the five tiers of the classes.
	/// </summary>
	[NonSerialized]
	public static int tierMulti6Premium = 6;

	/// <summary>
	/// The tier of each class (by eShipType), from its first row.
	/// </summary>
	public static int[] tier { get { Rows(); return tiers; } }

	[NonSerialized]
	static GameObject holder;
	[NonSerialized]
	static List<ShipDataElement> rows = new List<ShipDataElement>();
	[NonSerialized]
	static int[] tiers = new int[(int)eShipType.num];
	[NonSerialized]
	static string[] legend = new string[6];

	public static bool IsReady ()
	{
		return holder != null;
	}

	/// <summary>
	/// Reads the table. Each row is: id purpose map tier hull sail crew minCrew cargo, the guns of
	/// the right, left, front and back batteries, speed, speed2, steam, dead angle, broadside, the
	/// built-in and the blocked upgrades (names joined by +, - for none). Lines starting with # are
	/// comments.
	/// </summary>
	public static void Initiate ()
	{
		holder = new GameObject("ShipData");
		UnityEngine.Object.DontDestroyOnLoad(holder);
		rows.Clear();

		TextAsset file = Resources.Load("ShipData") as TextAsset;
		foreach (string line in file.text.Split('\n'))
		{
			string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (f.Length == 0 || f[0].StartsWith("#"))
				continue;

			ShipDataElement e = holder.AddComponent<ShipDataElement>();
			e.id = int.Parse(f[0]);
			e.type = (eShipType)(e.id / 100);
			e.purpose = (eShipPurpose)Enum.Parse(typeof(eShipPurpose), f[1]);
			e.map = int.Parse(f[2]);
			e.tier = int.Parse(f[3]);
			e.hull = int.Parse(f[4]);
			e.sail = int.Parse(f[5]);
			e.crew = int.Parse(f[6]);
			e.minCrew = int.Parse(f[7]);
			e.cargo = int.Parse(f[8]);
			for (int g = 0; g < 4; ++g)
				e.guns[g] = int.Parse(f[9 + g]);
			e.speed = new Vector2(Number(f[13]), Number(f[14]));
			e.steamSpeed = Number(f[15]);
			e.deadAngle = Number(f[16]);
			e.broadside = Number(f[17]);
			e.upgrades = Upgrades(f[18]);
			e.blockedUpgrades = Upgrades(f[19]);
			rows.Add(e);
		}

		string[] text = new string[6];
		for (eShipType t = eShipType.cargo; t < eShipType.num; t++)
		{
			ShipDataElement e = First(t);
			tiers[(int)t] = e.tier;
			if (t < eShipType.sloop)
				continue;
			text[0] += e.sail + "\n";
			text[1] += e.hull + "\n";
			text[2] += e.crew + "\n";
			text[3] += e.GetTotalGunsCount(true, true) + "\n";
			text[4] += e.cargo + "\n";
			text[5] += e.broadside.ToString(CultureInfo.InvariantCulture) + "\n";
		}
		legend = text;
	}

	static float Number (string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static eUpgrade[] Upgrades (string s)
	{
		if (s == "-")
			return new eUpgrade[0];
		string[] names = s.Split('+');
		eUpgrade[] u = new eUpgrade[names.Length];
		for (int i = 0; i < names.Length; ++i)
			u[i] = (eUpgrade)Enum.Parse(typeof(eUpgrade), names[i]);
		return u;
	}

	static List<ShipDataElement> Rows ()
	{
		if (!IsReady())
			Initiate();
		return rows;
	}

	static ShipDataElement First (eShipType t)
	{
		foreach (ShipDataElement e in rows)
			if (e.type == t)
				return e;
		return rows[0];
	}

	/// <summary>
	/// The type with this id. An unknown id gives the first type of its class (or the table's
	/// first type), whose id then differs from the one asked for.
	/// </summary>
	public static ShipDataElement Get (int typeID)
	{
		foreach (ShipDataElement e in Rows())
			if (e.id == typeID)
				return e;
		return First((eShipType)(typeID / 100));
	}

	/// <summary>
	/// The type's ship object: a copy of the Resources "Ship" template, made while the template is
	/// inactive, so the copy is inactive and has not woken yet. The caller turns and activates it.
	/// </summary>
	public static GameObject SpawnShip (int typeID, Vector3 pos)
	{
		GameObject template = Resources.Load("Ship") as GameObject;
		bool active = template.activeSelf;
		template.SetActive(false);
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(template, pos, Quaternion.identity);
		template.SetActive(active);
		go.name = "Ship_" + typeID;
		return go;
	}

	// ---- stats of a ship with its upgrades ----

	static int Raised (int value, Manifest m, eUpgrade u1, eUpgrade u2, float step)
	{
		float mul = 1f;
		if (m.upgrade.Has((int)u1))
			mul += step;
		if (m.upgrade.Has((int)u2))
			mul += step;
		return (int)(value * mul);
	}

	/// <summary>
	/// Hull of one side: hp1 and hp2 add 15% each.
	/// </summary>
	public static int GetHull (Manifest m)
	{
		return Raised(Get(m.typeID).hull, m, eUpgrade.hp1, eUpgrade.hp2, 0.15f);
	}

	/// <summary>
	/// Sail of one mast group: sail1 and sail2 add 15% each.
	/// </summary>
	public static int GetSail (Manifest m)
	{
		return Raised(Get(m.typeID).sail, m, eUpgrade.sail1, eUpgrade.sail2, 0.15f);
	}

	/// <summary>
	/// The hull maximum before version 7.2, when hp1 and hp2 added 10% each.
	/// </summary>
	public static int GetHullBefore72Rebalansing (Manifest m)
	{
		return Raised(Get(m.typeID).hull, m, eUpgrade.hp1, eUpgrade.hp2, 0.1f);
	}

	/// <summary>
	/// The sail maximum before version 7.2, when sail1 and sail2 added 10% each.
	/// </summary>
	public static int GetSailBefore72Rebalansing (Manifest m)
	{
		return Raised(Get(m.typeID).sail, m, eUpgrade.sail1, eUpgrade.sail2, 0.1f);
	}

	/// <summary>
	/// Full crew: crew1 and crew2 add 10% each.
	/// </summary>
	public static int GetCrew (Manifest m)
	{
		return Raised(Get(m.typeID).crew, m, eUpgrade.crew1, eUpgrade.crew2, 0.1f);
	}

	/// <summary>
	/// Hold size: cargo1 and cargo2 add 20% each.
	/// </summary>
	public static int GetCargoSize (Manifest m)
	{
		return Raised(Get(m.typeID).cargo, m, eUpgrade.cargo1, eUpgrade.cargo2, 0.2f);
	}

	// ---- stats and prices by type ----

	/// <summary>
	/// Crew needed to sail at all.
	/// </summary>
	public static int GetMinCrew (int typeID)
	{
		return Get(typeID).minCrew;
	}

	/// <summary>
	/// Crew needed to keep hull and sails up each week: halfway from the minimum to the full crew.
	/// </summary>
	public static int GetMaintanenceCrew (int typeID)
	{
		ShipDataElement e = Get(typeID);
		return (e.minCrew + e.crew) / 2;
	}

	public static int GetPortFee (int typeID)
	{
		return 5 * Get(typeID).tier;
	}

	public static float GetUpgradePriceMul (int typeID)
	{
		return 0.5f + 0.5f * Get(typeID).tier;
	}

	public static int GetRenamePrice (int typeID)
	{
		return 50 * Get(typeID).tier;
	}

	// ---- kinds ----

	/// <summary>
	/// A merchant that sails with goods and no fight in it.
	/// </summary>
	public static bool IsCargo (int typeID)
	{
		return Get(typeID).purpose == eShipPurpose.cargo;
	}

	public static bool IsWhaler (int typeID)
	{
		return Get(typeID).type == eShipType.whaler;
	}

	public static bool IsMilitary (int typeID)
	{
		return Get(typeID).purpose == eShipPurpose.military;
	}

	/// <summary>
	/// A premium type; with purchased, also any ship that came with a purchase.
	/// </summary>
	public static bool IsPremium (Manifest m, bool purchased)
	{
		return Get(m.typeID).purpose == eShipPurpose.premium || (purchased && !string.IsNullOrEmpty(m.inAppPurchaseInfo));
	}

	// ---- names ----

	public static string GetTypeName (int typeID)
	{
		return GetClassName(Get(typeID).type);
	}

	public static string GetClassName (eShipType type)
	{
		return Trl.Get("tShipType_" + type);
	}

	public static string GetBroadsideRatioText (Manifest m)
	{
		return Get(m.typeID).GetBroadsideRatioFloat().ToString(CultureInfo.InvariantCulture);
	}

	// ---- the legend of Window_ShipTypes: one line per class from sloop on ----

	public static string sailText { get { Rows(); return legend[0]; } }
	public static string hullText { get { Rows(); return legend[1]; } }
	public static string crewText { get { Rows(); return legend[2]; } }
	public static string cannonText { get { Rows(); return legend[3]; } }
	public static string cargoText { get { Rows(); return legend[4]; } }
	public static string broadsideText { get { Rows(); return legend[5]; } }

	// ---- tiers ----

	public static int GetTierFromTypeID (int typeID)
	{
		return Get(typeID).tier;
	}

	public static string GetTierName (int t)
	{
		return Trl.Get("tShipTier" + t);
	}

	// ---- pickers ----

	/// <summary>
	/// Types of the purpose that the map offers: those of the newest map (up to maxMap) that has
	/// such types and of the three maps before it.
	/// </summary>
	static List<ShipDataElement> Offer (eShipPurpose purpose, int maxMap)
	{
		int newest = -1;
		foreach (ShipDataElement e in Rows())
			if (e.purpose == purpose && e.map <= maxMap && e.map > newest)
				newest = e.map;
		List<ShipDataElement> list = new List<ShipDataElement>();
		foreach (ShipDataElement e in rows)
			if (e.purpose == purpose && e.map <= newest && e.map >= newest - 3)
				list.Add(e);
		return list;
	}

	static int Pick (List<ShipDataElement> list)
	{
		return list[UnityEngine.Random.Range(0, list.Count)].id;
	}

	public static int GetCivilShip (int maxMap)
	{
		return Pick(Offer(eShipPurpose.civil, maxMap));
	}

	public static int GetMilitaryShip (int maxMap)
	{
		return Pick(Offer(eShipPurpose.military, maxMap));
	}

	/// <summary>
	/// The fastest civil type the map offers.
	/// </summary>
	public static int GetSmugglerShip (int maxMap)
	{
		ShipDataElement best = null;
		foreach (ShipDataElement e in Offer(eShipPurpose.civil, maxMap))
			if (best == null || e.speed.x > best.speed.x)
				best = e;
		return best.id;
	}

	/// <summary>
	/// The i-th ship of a pirate band: the leader a warship of this map, each next one of a map
	/// further back.
	/// </summary>
	public static int GetPirateShip (int maxMap, int i)
	{
		return GetMilitaryShip(Mathf.Max(0, maxMap - i));
	}

	/// <summary>
	/// A port's own offer: the same type for the same area and slot while the maps stay the same.
	/// </summary>
	public static int GetCivilShipForShop (int maxMap, int area, int slot)
	{
		List<ShipDataElement> list = Offer(eShipPurpose.civil, maxMap);
		return list[(area + slot) % list.Count].id;
	}

	public static int GetMilitaryShipForShop (int maxMap, int area, int slot)
	{
		List<ShipDataElement> list = Offer(eShipPurpose.military, maxMap);
		return list[(area + slot) % list.Count].id;
	}

	/// <summary>
	/// A type of the class, by rand: one of its warships, else any of its types that is not
	/// premium, else its first.
	/// </summary>
	public static int GetMilitaryShipByType (eShipType type, int rand)
	{
		List<ShipDataElement> list = new List<ShipDataElement>();
		foreach (ShipDataElement e in Rows())
			if (e.type == type && e.purpose == eShipPurpose.military)
				list.Add(e);
		if (list.Count == 0)
			foreach (ShipDataElement e in rows)
				if (e.type == type && e.purpose != eShipPurpose.premium)
					list.Add(e);
		if (list.Count == 0)
			return First(type).id;
		return list[(rand % list.Count + list.Count) % list.Count].id;
	}
}
