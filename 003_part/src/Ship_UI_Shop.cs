using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The port's cargo window. The selected ship's hold shows on one side; the other side shows the
/// town's goods (in a town, or in a base with a Shop) or the base's warehouse. Clicking a good
/// sells it from the ship or buys it into the ship at Cargo's prices, or moves it between ship and
/// warehouse, amount units at a time. It also repairs hull and sails, mounts a cannon from the
/// hold, and holds the warehouse's auto-merchant settings: while they are open, clicking a
/// warehouse good marks or unmarks it for the weekly sale (BData.Process). In the multiplayer
/// lobby it is the town's shop for the ship the player takes into the match.
/// </summary>
[Serializable]
public class Ship_UI_Shop : MonoBehaviour
{
	public Transform shipAnchor;
	public Transform otherAnchor;
	public TextMesh shipText;
	public TextMesh otherText;
	public TextMesh infoText;
	public TextMesh amountText;
	public GameObject buttonShop;
	public GameObject buttonWarehouse;
	public GameObject buttonRepair;
	public TextMesh repairText;
	public GameObject buttonCannon;
	public TextMesh cannonText;

	/// <summary>
	/// The town's goods, from Cargo.shopCount, kept while the player stays in the same area.
	/// </summary>
	[NonSerialized]
	public static CargoHold stock;
	[NonSerialized]
	public static int stockArea = -1;

	private int amount = 1;
	private bool warehouseView;
	private bool configAutoMerchant;
	private Manifest ship;
	private Manifest warehouse;

	public virtual void OnEnable ()
	{
		if (stock == null || stockArea != Player.area)
		{
			stockArea = Player.area;
			stock = new CargoHold();
			stock.Init(int.MaxValue);
			for (int i = 0; i < (int)eCargo.num; ++i)
				stock.Add((eCargo)i, Cargo.shopCount[i]);
		}

		warehouse = Player.IsInBase() ? Player.GetBuildingManifestInThisBase(eBuilding.Warehouse) : null;
		warehouseView = warehouse != null && !HasShop();
		configAutoMerchant = false;
		infoText.text = string.Empty;
		Refresh();
	}

	public virtual void OnDisable ()
	{
		HideAll();
	}

	public virtual bool HasShop ()
	{
		return Player.IsInTown() || (Player.IsInBase() && Player.GetShopManifestInThisBase() != null) || IsInMultiplayerLobby();
	}

	/// <summary>
	/// The multiplayer lobby's cargo shop (no ship in command): it serves the ship the player takes
	/// into the match.
	/// </summary>
	bool IsInMultiplayerLobby ()
	{
		return MultiplayerGame.instance && !ShipControl.Instance();
	}

	Manifest GetMultiplayerLobbyShip ()
	{
		if (!IsInMultiplayerLobby())
			return null;
		List<MultiplayerShipInfo> ships = MultiplayerGame.instance.GetLocalSelectedShips();
		return ships.Count > 0 && ships[0].localIndex >= 0 ? Player.manifest[ships[0].localIndex] : null;
	}

	void HideAll ()
	{
		if (ship != null)
			ship.hold.Hide();
		if (warehouse != null)
			warehouse.hold.Hide();
		if (stock != null)
			stock.Hide();
	}

	/// <summary>
	/// Shows both sides, the loads, the amount and the repair and cannon prices again.
	/// </summary>
	public virtual void Refresh ()
	{
		HideAll();
		Ship s = ShipControl.GetShip();
		ship = s ? s.manifest : GetMultiplayerLobbyShip();

		buttonShop.SetActive(HasShop() && warehouseView);
		buttonWarehouse.SetActive(warehouse != null && !warehouseView);
		amountText.text = string.Empty + amount;

		if (warehouseView)
		{
			warehouse.hold.Show(otherAnchor.position, gameObject, "OnOtherCargo", true);
			otherText.text = Trl.Get(configAutoMerchant ? "tShopAutoMerchant" : "tShopWarehouse") + "\n" + warehouse.hold.GetTotalWeight() + " / " + warehouse.hold.GetSize();
		}
		else if (HasShop())
		{
			stock.Show(otherAnchor.position, gameObject, "OnOtherCargo", true);
			otherText.text = Trl.Get("tShopTown");
		}
		else
			otherText.text = string.Empty;

		if (ship == null)
		{
			shipText.text = string.Empty;
			buttonRepair.SetActive(false);
			buttonCannon.SetActive(false);
			return;
		}

		ship.hold.Show(shipAnchor.position, gameObject, "OnShipCargo", false);
		shipText.text = ship.myName + "\n" + ship.hold.GetTotalWeight() + " / " + ship.hold.GetSize();

		int repair = RepairPrice();
		buttonRepair.SetActive(repair > 0);
		repairText.text = Trl.Get("tShopRepair") + " " + repair;

		ShipDataElement data = ShipData.Get(ship.typeID);
		int maxGuns = data.GetTotalGunsCount(ship.HasBattery(batteryDirection.front), ship.HasBattery(batteryDirection.back));
		buttonCannon.SetActive(ship.GetTotalGunsCount() < maxGuns);
		cannonText.text = Trl.Get("tShopMountCannon") + " " + Cargo.cannonMountPrice;
	}

	/// <summary>
	/// Gold for a full repair of both hull sides and both sails.
	/// </summary>
	int RepairPrice ()
	{
		int hull = ShipData.GetHull(ship);
		int sail = ShipData.GetSail(ship);
		return (Mathf.Max(0, hull - ship.GetHull()) + Mathf.Max(0, hull - ship.GetHullLeft())) * Cargo.hullRepairPrice +
			(Mathf.Max(0, sail - ship.GetSail()) + Mathf.Max(0, sail - ship.GetSailBack())) * Cargo.sailRepairPrice;
	}

	/// <summary>
	/// Units moved per click (a button's param).
	/// </summary>
	public virtual void OnSetAmount (int n)
	{
		amount = n;
		Refresh();
	}

	public virtual void OnShop ()
	{
		warehouseView = false;
		configAutoMerchant = false;
		Refresh();
	}

	public virtual void OnWarehouse ()
	{
		if (warehouse == null)
			return;
		warehouseView = true;
		configAutoMerchant = false;
		Refresh();
	}

	/// <summary>
	/// Called once the window is shown (from the MerchantGuild's building window): switches to the
	/// warehouse with its auto-merchant settings open.
	/// </summary>
	public virtual void OpenWarehouseConfigAutoMerchantAfterShow ()
	{
		if (warehouse == null)
			return;
		warehouseView = true;
		configAutoMerchant = true;
		infoText.text = AutoMerchantText();
		Refresh();
	}

	string AutoMerchantText ()
	{
		string s = Trl.Get("tShopAutoMerchantInfo");
		for (int i = 0; i < (int)eCargo.num; ++i)
			if (warehouse.hold.autoSell[i])
				s += "\n" + Cargo.GetName((eCargo)i);
		return s;
	}

	string PriceText (eCargo c)
	{
		return Trl.GetFormat("tShopPrices", Cargo.GetName(c), Cargo.BuyPrice(c).ToString(), Cargo.SellPrice((int)c).ToString());
	}

	/// <summary>
	/// A good of the ship was clicked: sold to the town, or stored in the warehouse.
	/// </summary>
	public virtual void OnShipCargo (int i)
	{
		if (ship == null)
			return;
		eCargo c = (eCargo)i;
		int n = Mathf.Min(amount, ship.hold.GetCount(c));

		if (warehouseView)
		{
			n = Mathf.Min(n, warehouse.hold.GetFreeSpaceFor(c));
			if (n <= 0)
			{
				infoText.text = Trl.Get("tShopNoSpace");
				return;
			}
			ship.hold.Add(c, -n);
			warehouse.hold.Add(c, n);
			if (Player.area == 0)
				TaskManager.MoveCargo();
			infoText.text = Cargo.GetName(c) + ": " + n;
		}
		else
		{
			if (n <= 0 || !HasShop())
				return;
			int price = Cargo.SellPrice(i);
			ship.hold.Add(c, -n);
			stock.Add(c, n);
			Player.AddGold(n * price);
			infoText.text = PriceText(c) + "\n" + Trl.GetFormat("tShopSold", n.ToString(), (n * price).ToString());
		}
		Player.RaiseChangesCounter();
		Refresh();
	}

	/// <summary>
	/// A good of the town or the warehouse was clicked: bought into the ship, taken from the
	/// warehouse, or, with the auto-merchant settings open, marked or unmarked for sale.
	/// </summary>
	public virtual void OnOtherCargo (int i)
	{
		eCargo c = (eCargo)i;

		if (warehouseView && configAutoMerchant)
		{
			warehouse.hold.autoSell[i] = !warehouse.hold.autoSell[i];
			infoText.text = AutoMerchantText();
			Player.RaiseChangesCounter();
			return;
		}
		if (ship == null)
			return;

		if (warehouseView)
		{
			int n = Mathf.Min(amount, Mathf.Min(warehouse.hold.GetCount(c), ship.hold.GetFreeSpaceFor(c)));
			if (n <= 0)
			{
				infoText.text = Trl.Get(warehouse.hold.GetCount(c) <= 0 ? "tShopNoStock" : "tShopNoSpace");
				return;
			}
			warehouse.hold.Add(c, -n);
			ship.hold.Add(c, n);
			if (Player.area == 0)
				TaskManager.MoveCargo();
			infoText.text = Cargo.GetName(c) + ": " + n;
		}
		else
		{
			int price = Cargo.BuyPrice(c);
			int n = Mathf.Min(amount, stock.GetCount(c));
			infoText.text = PriceText(c);
			if (n <= 0)
			{
				infoText.text += "\n" + Trl.Get("tShopNoStock");
				return;
			}
			if (ship.hold.GetFreeSpaceFor(c) <= 0)
			{
				infoText.text += "\n" + Trl.Get("tShopNoSpace");
				return;
			}
			n = Mathf.Min(n, Mathf.Min(ship.hold.GetFreeSpaceFor(c), Player.GetGold() / price));
			if (n <= 0)
			{
				infoText.text += "\n" + Trl.Get("tShopNoGold");
				return;
			}
			Player.AddGold(-n * price);
			stock.Add(c, -n);
			ship.hold.Add(c, n);
			infoText.text += "\n" + Trl.GetFormat("tShopBought", n.ToString(), (n * price).ToString());
		}
		Player.RaiseChangesCounter();
		Refresh();
	}

	/// <summary>
	/// Repairs both hull sides and then both sails, as far as the gold goes.
	/// </summary>
	public virtual void OnRepair ()
	{
		if (ship == null)
			return;
		int gold = Player.GetGold();
		int hull = ShipData.GetHull(ship);
		int sail = ShipData.GetSail(ship);

		ship.SetHull(Repaired(ship.GetHull(), hull, Cargo.hullRepairPrice, ref gold));
		ship.SetHullLeft(Repaired(ship.GetHullLeft(), hull, Cargo.hullRepairPrice, ref gold));
		ship.SetSail(Repaired(ship.GetSail(), sail, Cargo.sailRepairPrice, ref gold));
		ship.SetSailBack(Repaired(ship.GetSailBack(), sail, Cargo.sailRepairPrice, ref gold));

		if (gold == Player.GetGold())
		{
			infoText.text = Trl.Get("tShopNoGold");
			return;
		}
		Player.AddGold(gold - Player.GetGold());
		infoText.text = string.Empty;
		Player.RaiseChangesCounter();
		Refresh();
	}

	/// <summary>
	/// The value raised toward max by as many points as the gold pays for; the gold is reduced.
	/// </summary>
	int Repaired (int value, int max, int price, ref int gold)
	{
		int n = Mathf.Max(0, Mathf.Min(max - value, gold / price));
		gold -= n * price;
		return value + n;
	}

	/// <summary>
	/// Mounts one cannon from the hold on the first battery with room, for the mounting price.
	/// </summary>
	public virtual void OnMountCannon ()
	{
		if (ship == null)
			return;
		if (ship.hold.GetCount(eCargo.cannon) <= 0)
		{
			infoText.text = Trl.Get("tShopNoCannon");
			return;
		}
		if (Player.GetGold() < Cargo.cannonMountPrice)
		{
			infoText.text = Trl.Get("tShopNoGold");
			return;
		}
		if (!ship.AddCannon())
			return;
		ship.hold.Add(eCargo.cannon, -1);
		Player.AddGold(-Cargo.cannonMountPrice);
		infoText.text = string.Empty;
		Player.RaiseChangesCounter();
		Refresh();
	}
}
