/*
 * Static price, weight and icon data for cargo types, with each table indexed by the cargo's
 * integer value. BuyPrice and SellPrice start from the base tables and then adjust them. The
 * adjustments come from the event cargo, which rotates with Player.day, the expensive or cheap
 * cargo of the town at Player.area, and the player's merchant skills. SellPrice calls BuyPrice and
 * caps its result there, so a sale never pays more than a purchase of the same cargo in the same
 * place.
 */
using UnityEngine;
using System;

[Serializable]
public class Cargo
{
	[NonSerialized]
	static Material[] icon;
	[NonSerialized]
	public static int[] weight = new int[] { 1, 1, 1, 1, 50, 40, 40, 30, 30, 30, 60, 50, 50, 40, 1 };
	[NonSerialized]
	public static int[] priceBcheap = new int[] { 1, 1, 2, 4, 7, 6, 6, 9, 10, 11, 12, 13, 19, 20, 1 };
	[NonSerialized]
	public static int[] priceB = new int[] { 1, 1, 2, 4, 10, 10, 12, 18, 19, 20, 21, 22, 31, 33, 1 };
	[NonSerialized]
	public static int[] priceS = new int[] { 1, 1, 1, 1, 4, 6, 7, 9, 10, 11, 12, 13, 21, 22, 1 };
	[NonSerialized]
	public static int[] priceSexp = new int[] { 1, 1, 1, 1, 10, 9, 9, 13, 14, 16, 16, 20, 24, 26, 1 };
	[NonSerialized]
	public static int[] priceSmug = new int[] { 1, 1, 1, 1, 17, 15, 18, 23, 24, 26, 28, 30, 38, 40, 1 };
	[NonSerialized]
	public static int[] shopCount = new int[] { 1500, 800, 1000, 500, 30, 60, 60, 25, 30, 45, 60, 50, 40, 30, 1 };

	[NonSerialized]
	public static int hullRepairPrice = 2;
	[NonSerialized]
	public static int sailRepairPrice = 2;
	[NonSerialized]
	public static int cannonMountPrice = 10;
	[NonSerialized]
	public static eCargo firstPriceChangeCargo = eCargo.barrelTrap;
	[NonSerialized]
	public static int numPriceChangeCargo = 7;
	[NonSerialized]
	static int eventPriceRaise = 11;

	// Static methods

	public static int GetWeight(eCargo type, int num)
	{
		return weight[(int)type] * num;
	}

	public static Material GetIcon(eCargo type)
	{
		// Icons load lazily on the first call, from Resources at "cargo/" plus the enum name.
		if (icon == null) {
			icon = new Material[(int)eCargo.num];
			for (eCargo i = eCargo.ball; i < eCargo.num; i++)
				icon[(int)i] = Resources.Load("cargo/" + i) as Material;
		}
		return icon[(int)type];
	}

	public static eCargo GetRandomCivilCargo()
	{
		// r runs from 0 to 99, so spices and tobacco each come up 3% of the time, cotton and sugar
		// 15% each, and the remaining 64% is spread evenly over types 5 to 11. The integer
		// Random.Range excludes its maximum, which is why the upper bound is written as 11 + 1.
		int r = UnityEngine.Random.Range(0, 100);
		if (r < 3) return eCargo.spices;
		if (r < 6) return eCargo.tobacco;
		if (r < 21) return eCargo.cotton;
		if (r < 36) return eCargo.sugar;
		return (eCargo)UnityEngine.Random.Range(5, 11 + 1);
	}

	public static int BuyPrice(eCargo type)
	{
		Location loc = Map.GetLocation(Player.area);
		int price = priceB[(int)type];
		if (GetEventExpensiveCargo() == type) price += eventPriceRaise;
		// Types 0 to 3 skip the town modifiers and the merchant discount.
		if ((int)type > 3) {
			if (loc && loc.type == eLoc.town && loc.GetExpensiveCargo() == type) price += 5;
			else if (loc && loc.type == eLoc.town && loc.GetCheapCargo() == type) {
				price = priceBcheap[(int)type];
				if (GetEventExpensiveCargo() == type) price += eventPriceRaise;
			}
			if (Player.upgrade.Has((int)eSkill.merchant1)) price--;
		}
		return price;
	}

	public static int SellPrice(int type)
	{
		Location loc = Map.GetLocation(Player.area);
		int price = priceS[type];
		if (GetEventExpensiveCargo() == (eCargo)type) price += eventPriceRaise;
		if (type > 3) {
			if (loc && loc.type == eLoc.town && loc.GetExpensiveCargo() == (eCargo)type) {
				// The expensive price replaces the base price here as well, so the event raise is
				// added again.
				price = priceSexp[type];
				if (GetEventExpensiveCargo() == (eCargo)type) price += eventPriceRaise;
			} else if (loc && loc.type == eLoc.town && loc.GetCheapCargo() == (eCargo)type)
				price -= 5;
			if (Player.upgrade.Has((int)eSkill.merchant2) && price > 5) price++;
			if (Player.IsNobleMerchant() && price > 5) price++;
		}
		// Take type 4 when it is cheap in town: 4 - 5 = -1, which stays under the buy price of 7
		// and is then raised to 1.
		int buy = BuyPrice((eCargo)type);
		if (buy < price) price = buy;
		if (price < 1) price = 1;
		return price;
	}

	public static int SellPriceSmuggler(int type)
	{
		// The cast to int truncates the product toward zero.
		float price = priceSmug[type] * Player.SmugglerPriceMul();
		if (GetEventExpensiveCargo() == (eCargo)type) price += eventPriceRaise;
		return (int)price;
	}

	public static bool IsExpensive(int type)
	{
		Location loc = Map.GetLocation(Player.area);
		return loc && loc.type == eLoc.town && loc.GetExpensiveCargo() == (eCargo)type;
	}

	public static bool IsCheap(int type)
	{
		Location loc = Map.GetLocation(Player.area);
		return loc && loc.type == eLoc.town && loc.GetCheapCargo() == (eCargo)type;
	}

	public static int SellPriceJob(int type)
	{
		return priceB[type] + 3;
	}

	public static string GetName(eCargo type)
	{
		return Trl.Get("tCargo_" + type);
	}
	public static string GetDescription(eCargo type)
	{
		return Trl.Get("tCargoD_" + type);
	}

	public static eCargo GetSmugglerCargo(int area)
	{
		// Areas 0–1 mod 8 give spices, 2–3 tobacco, 4 rum, 5 oil, 6 cannon and 7 barrelTrap.
		int i = area % 8;
		if (i <= 1) return eCargo.spices;
		if (i <= 3) return eCargo.tobacco;
		if (i == 4) return eCargo.rum;
		if (i == 5) return eCargo.oil;
		if (i == 6) return eCargo.cannon;
		return eCargo.barrelTrap;
	}

	public static eCargo GetEventExpensiveCargo()
	{
		// The event cargo advances every 30 days through types 4 to 13. Day 65 gives 4 + 2 = 6,
		// and day 300 wraps back to 4.
		return (eCargo)(4 + (Player.day / 30) % 10);
	}

	public static eCargo GetFloatingExpensiveCargo()
	{
		eCargo e = GetEventExpensiveCargo();
		if (e == eCargo.cannon)
			return GetRandomCivilCargo();
		else
			return e;
	}
}
