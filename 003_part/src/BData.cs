using UnityEngine;

/// <summary>
/// The rules of base buildings: names, prerequisites, prices, levels (1 to 6) and the weekly
/// production. A building is a Manifest of type building whose typeID is its eBuilding; b_day is
/// the day its current production week began.
/// </summary>
public class BData
{
	public static int maxLevel = 6;

	/// <summary>
	/// Buildings bought and upgraded for 1 ruby a step instead of gold.
	/// </summary>
	public static bool[] uRubinPrice = new bool[] {
		false, false, false, false, false, false, false, false,
		false, false, false, false, false, false, true, true };

	static int[] cost = new int[] {
		300, 2000, 800, 800, 1200, 1200, 1000, 1500,
		3000, 3000, 4000, 2500, 5000, 1500, 5000, 5000 };

	/// <summary>
	/// Weekly output at level 1: gold, units of the good in goodOf, or a percent (MerchantGuild,
	/// ConstructionOffice).
	/// </summary>
	static int[] production = new int[] {
		0, 0, 10, 10, 8, 8, 60, 80,
		120, 150, 200, 2, 0, 40, 5, 5 };

	static eCargo[] goodOf = new eCargo[] {
		eCargo.num, eCargo.num, eCargo.wood, eCargo.sugar, eCargo.sailCloth, eCargo.rum, eCargo.num, eCargo.num,
		eCargo.num, eCargo.num, eCargo.num, eCargo.cannon, eCargo.num, eCargo.num, eCargo.num, eCargo.num };

	static eBuilding[] prev = new eBuilding[] {
		eBuilding.num, eBuilding.Lumbermill, eBuilding.Warehouse, eBuilding.Warehouse,
		eBuilding.Farm, eBuilding.Farm, eBuilding.num, eBuilding.Warehouse,
		eBuilding.Tavern, eBuilding.Tavern, eBuilding.Tavern, eBuilding.Shipyard,
		eBuilding.Forge, eBuilding.num, eBuilding.Shop, eBuilding.Lumbermill };

	public static string GetName (eBuilding type)
	{
		return Trl.Get("t" + type);
	}

	/// <summary>
	/// The building that must stand first; num when there is none.
	/// </summary>
	public static eBuilding PrevRequired (eBuilding type)
	{
		return prev[(int)type];
	}

	public static bool CanUpgrade (eBuilding type, int level)
	{
		return level < maxLevel;
	}

	/// <summary>
	/// Gold to build it in this base, less the ConstructionOffice's percent.
	/// </summary>
	public static int BCost (eBuilding type)
	{
		return Discount(cost[(int)type]);
	}

	/// <summary>
	/// Gold to raise it from level to level+1: the build price times the new level, less the
	/// ConstructionOffice's percent.
	/// </summary>
	public static int UCost (eBuilding type, int level)
	{
		return Discount(cost[(int)type] * (level + 1));
	}

	static int Discount (int price)
	{
		Manifest office = Player.GetBuildingManifestInThisBase(eBuilding.ConstructionOffice);
		if (office != null)
			price = price * (100 - Production(office)) / 100;
		return price;
	}

	/// <summary>
	/// A new building of the type in the player's area at level 1, its week starting today. A
	/// warehouse holds 4000 a level.
	/// </summary>
	public static Manifest Construct (eBuilding type)
	{
		Manifest m = new Manifest();
		m.Init(eManifest.building, (int)type);
		m.b_level = 1;
		m.b_day = Player.day;
		m.b_slot = (int)type;
		if (m.hold != null)
			m.hold.SetSize(m.b_level * 4000);
		return m;
	}

	public static void Upgrade (Manifest m)
	{
		m.b_level++;
		if (m.hold != null)
			m.hold.SetSize(m.b_level * 4000);
	}

	/// <summary>
	/// Empties a building that has been taken off the player's list: no level, and a warehouse's
	/// goods are lost with it.
	/// </summary>
	public static void Demolish (Manifest m)
	{
		m.b_level = 0;
		if (m.hold != null)
			m.hold.Clear();
	}

	public static int Production (eBuilding type)
	{
		return production[(int)type];
	}

	public static int Production (Manifest m)
	{
		return production[m.typeID] * m.b_level;
	}

	/// <summary>
	/// How far the current production week has come, 0 to 100.
	/// </summary>
	public static int Progress (Manifest m)
	{
		return Mathf.Clamp((Player.day - m.b_day) * 100 / 7, 0, 100);
	}

	/// <summary>
	/// Collects the weeks that are over: gold buildings pay the player, workshops put their good in
	/// the base's warehouse (what does not fit is lost), and the MerchantGuild runs the
	/// auto-merchant.
	/// </summary>
	public static void Process (Manifest m)
	{
		int weeks = (Player.day - m.b_day) / 7;
		if (weeks <= 0)
			return;
		m.b_day += weeks * 7;

		eBuilding type = (eBuilding)m.typeID;
		eCargo good = goodOf[m.typeID];
		if (type == eBuilding.MerchantGuild)
			AutoMerchant(m);
		else if (good != eCargo.num)
		{
			Manifest warehouse = Find(eBuilding.Warehouse, m.area);
			if (warehouse != null)
				warehouse.hold.Add(good, Mathf.Min(Production(m) * weeks, warehouse.hold.GetFreeSpaceFor(good)));
		}
		else if (type != eBuilding.ConstructionOffice)
			Player.AddGold(Production(m) * weeks);
	}

	/// <summary>
	/// With a Shop and a Warehouse in the guild's base, sells every good the warehouse marks for
	/// sale at the going price, plus the guild's percent, and notes it for the player's report.
	/// </summary>
	static void AutoMerchant (Manifest guild)
	{
		Manifest warehouse = Find(eBuilding.Warehouse, guild.area);
		if (warehouse == null || Find(eBuilding.Shop, guild.area) == null)
			return;

		for (int i = 0; i < (int)eCargo.num; ++i)
		{
			int n = warehouse.hold.GetCount((eCargo)i);
			if (!warehouse.hold.autoSell[i] || n <= 0)
				continue;
			int gold = n * Cargo.SellPrice(i);
			int extra = gold * Production(guild) / 100;
			warehouse.hold.ClearCargo((eCargo)i);
			Player.AddGold(gold + extra);
			Player.infoMerchantsAutoGold += gold;
			Player.infoMerchantsExtraAutoGold += extra;
			Player.infoMerchantsAutoCargo[i] += n;
		}
	}

	static Manifest Find (eBuilding type, int area)
	{
		foreach (Manifest m in Player.manifest)
			if (m.type == eManifest.building && m.typeID == (int)type && m.area == area)
				return m;
		return null;
	}
}
