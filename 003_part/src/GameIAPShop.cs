using UnityEngine;
using System;
using System.Collections.Generic;
using InAppPurchasing;

/// <summary>
/// The premium shop window. Its rows are copies of itemTemplate (an inactive row in the scene), one
/// per item gameCallbacks offers for the player's state, each placed at the previous row's nextPos.
/// A row's button and descriptionButton carry MUI_click_CallFunction_Int calling OnClickBuy and
/// OnClickDescription on this object; the shop sets their param to the row's index.
/// Gold-priced items are paid here with the player's gold, store items go through the store
/// (InAppStore), the free-gold row through a reward video.
/// </summary>
[System.Serializable]
public class GameIAPShop : MonoBehaviour
{
	public IAPShopGameCallbacks gameCallbacks;
	public IAPItemObject itemTemplate = new IAPItemObject();
	public IAPItemDescription description = new IAPItemDescription();
	public IAPItemDescriptionShip descriptionShip = new IAPItemDescriptionShip();
	/// <summary>
	/// What became of the last purchase, or the free item waiting to be picked.
	/// </summary>
	public TextMesh infoText;

	/// <summary>
	/// The rows shown, in the order of the items; set at runtime.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public IAPItemObject[] items = new IAPItemObject[0];

	/// <summary>
	/// PlayerPrefs key: premium items granted from other sources and not picked yet.
	/// </summary>
	[NonSerialized]
	public static string freeBonusItemsKey = "IAPFreeBonusItems";

	protected int selectedItem = -1;
	protected int rewardVideoGold = 0;

	/// <summary>
	/// Registers every item the game sells with the store and listens to its answers.
	/// </summary>
	public virtual void Awake()
	{
		List<IAPShopItem> all = new List<IAPShopItem>();
		GameIAPShop_Callbacks.FillAllIAPShopItems(all);
		for (int i = 0; i < all.Count; i++)
			InAppStore.RegisterProduct(all[i].sku);
		InAppStore.purchaseSucceeded += OnStorePurchaseSucceeded;
		InAppStore.purchaseFailed += OnStorePurchaseFailed;
	}

	public virtual void OnDestroy()
	{
		InAppStore.purchaseSucceeded -= OnStorePurchaseSucceeded;
		InAppStore.purchaseFailed -= OnStorePurchaseFailed;
	}

	public virtual void OnEnable()
	{
		SetText(infoText, string.Empty);
		CloseDescription();
		UpdateItems();
	}

	/// <summary>
	/// Rebuilds the rows from the items offered now.
	/// </summary>
	public virtual void UpdateItems()
	{
		for (int i = 0; i < items.Length; i++)
			Destroy(items[i].group);
		List<IAPShopItem> offered = new List<IAPShopItem>();
		gameCallbacks.FillShopItems(offered);
		items = new IAPItemObject[offered.Count];
		Vector3 pos = itemTemplate.group.transform.position;
		for (int i = 0; i < offered.Count; i++)
		{
			items[i] = CreateRow(i, offered[i], pos);
			if (items[i].nextPos)
				pos = items[i].nextPos.transform.position;
		}
		if (GetFreeBonusItemsCount() > 0)
			ShowInfo("tCloudConsumeAnyPremiumItemMessage");
	}

	protected virtual IAPItemObject CreateRow(int index, IAPShopItem item, Vector3 pos)
	{
		GameObject go = (GameObject)Instantiate(itemTemplate.group, itemTemplate.group.transform.parent);
		go.name = itemTemplate.group.name + "_" + index;
		go.transform.position = pos;

		IAPItemObject row = new IAPItemObject();
		row.group = go;
		row.button = RowPart(itemTemplate.button, go);
		row.buttondisabled = RowPart(itemTemplate.buttondisabled, go);
		row.itemIcon = RowPart(itemTemplate.itemIcon, go);
		row.name = RowText(itemTemplate.name, go);
		row.price = RowText(itemTemplate.price, go);
		row.priceGold = RowText(itemTemplate.priceGold, go);
		row.iconGold = RowPart(itemTemplate.iconGold, go);
		row.priceDisabled = RowText(itemTemplate.priceDisabled, go);
		row.priceGoldDisabled = RowText(itemTemplate.priceGoldDisabled, go);
		row.iconGoldDisabled = RowPart(itemTemplate.iconGoldDisabled, go);
		row.descriptionButton = RowPart(itemTemplate.descriptionButton, go);
		row.nextPos = RowPart(itemTemplate.nextPos, go);
		row.shopItem = item;
		row.sku = item.sku;
		row.descriptionText = Trl.Get("tDescr_" + GetSkuForTrl(item.sku));

		SetText(row.name, Trl.Get("tName_" + GetSkuForTrl(item.sku)));
		Material icon = item.icon ? item.icon : gameCallbacks.GetIconForSku(item.sku);
		if (row.itemIcon && row.itemIcon.GetComponent<Renderer>())
			row.itemIcon.GetComponent<Renderer>().material = icon;

		// Gold prices show with the gold icon, other prices as text; the disabled set shows when
		// the item can't be bought now.
		bool canBuy = CanBuy(item);
		bool gold = item.type == IAPItemType.GoldPrice;
		string price = PriceText(item);
		SetActive(row.button, canBuy);
		SetActive(row.buttondisabled, !canBuy);
		SetText(row.price, !gold && canBuy ? price : string.Empty);
		SetText(row.priceDisabled, !gold && !canBuy ? price : string.Empty);
		SetText(row.priceGold, gold && canBuy ? price : string.Empty);
		SetText(row.priceGoldDisabled, gold && !canBuy ? price : string.Empty);
		SetActive(row.iconGold, gold && canBuy);
		SetActive(row.iconGoldDisabled, gold && !canBuy);
		SetClickParam(row.button, index);
		SetClickParam(row.descriptionButton, index);

		go.SetActive(true);
		return row;
	}

	/// <summary>
	/// The part of a row copy that stands where part stands in the template (the same path below
	/// the group).
	/// </summary>
	protected virtual GameObject RowPart(GameObject part, GameObject row)
	{
		if (!part)
			return null;
		string path = string.Empty;
		for (Transform t = part.transform; t != itemTemplate.group.transform; t = t.parent)
			path = path.Length == 0 ? t.name : t.name + "/" + path;
		if (path.Length == 0)
			return row;
		Transform found = row.transform.Find(path);
		return found ? found.gameObject : null;
	}

	protected virtual TextMesh RowText(TextMesh text, GameObject row)
	{
		GameObject go = RowPart(text ? text.gameObject : null, row);
		return go ? go.GetComponent<TextMesh>() : null;
	}

	protected virtual void SetClickParam(GameObject button, int index)
	{
		if (!button)
			return;
		MUI_click_CallFunction_Int click = button.GetComponent<MUI_click_CallFunction_Int>();
		if (click)
			click.param = index;
	}

	public virtual bool CanBuy(IAPShopItem item)
	{
		if (item.type == IAPItemType.GoldPrice)
			return Player.GetGold() >= GetPriceValue(item);
		if (item.type == IAPItemType.FreeWatchRewardVideoAd)
			return GameAdsController.IsAvailableRewardVideoAd() && GameAdsController.IsWatchVideoRewardPossible(GameAdsController.eVideoAdRewardType.freeGold);
		return true;
	}

	/// <summary>
	/// The number in the price text: the gold a gold-priced item costs, the gold a reward video
	/// gives.
	/// </summary>
	public virtual int GetPriceValue(IAPShopItem item)
	{
		int value;
		return int.TryParse(item.price, out value) ? value : 0;
	}

	public virtual string PriceText(IAPShopItem item)
	{
		if (item.type == IAPItemType.FreeWatchRewardVideoAd)
			return Trl.Get("tIAPWatchVideoPrice");
		if (item.type == IAPItemType.InAppPurchase && GetFreeBonusItemsCount() > 0)
			return Trl.Get("tIAPFreeBonusPrice");
		return item.price;
	}

	public virtual void OnClickBuy(int index)
	{
		if (index < 0 || index >= items.Length)
			return;
		Buy(items[index].shopItem);
	}

	/// <summary>
	/// Buys an item: gold items for the player's gold (refused without enough), store items free
	/// while a free premium item waits, else through the store, the free-gold row by a reward video.
	/// The offer is checked again for the player's state now, so an item owned or no longer offered
	/// since the rows were made is refused.
	/// </summary>
	public virtual void Buy(IAPShopItem item)
	{
		IAPShopItem offered = gameCallbacks.FindIAPShopItemFromSku(item.sku);
		if (offered == null)
		{
			UpdateItems();
			ShowInfo("tIAPItemNotAvailable");
			return;
		}
		if (offered.type == IAPItemType.GoldPrice)
		{
			int price = GetPriceValue(offered);
			if (Player.GetGold() < price)
			{
				ShowInfo("tIAPNotEnoughGold");
				return;
			}
			Player.AddGold(-price);
			gameCallbacks.OnPurchasedItem(offered, "GOLD:" + price, false);
			UpdateItems();
			ShowInfo("tIAPPurchaseDone");
		}
		else if (offered.type == IAPItemType.InAppPurchase)
		{
			if (GetFreeBonusItemsCount() > 0)
			{
				PlayerPrefs.SetInt(freeBonusItemsKey, GetFreeBonusItemsCount() - 1);
				gameCallbacks.OnPurchasedItem(offered, "FREE_BONUS", true);
				UpdateItems();
				ShowInfo("tIAPPurchaseDone");
			}
			else
				InAppStore.Purchase(offered.sku);
		}
		else if (offered.type == IAPItemType.FreeWatchRewardVideoAd)
		{
			rewardVideoGold = GetPriceValue(offered);
			GameAdsController.ShowRewardVideoAd(OnRewardVideoWatched, GameAdsController.eVideoAdRewardType.freeGold);
		}
	}

	/// <summary>
	/// The store reports a paid purchase: the offered item with that SKU is given and logged.
	/// </summary>
	public virtual void OnStorePurchaseSucceeded(string sku, string receipt)
	{
		IAPShopItem item = gameCallbacks.FindIAPShopItemFromSku(sku);
		if (item == null)
		{
			Debug.LogError("IAP: bought " + sku + " is not offered now, not given");
			return;
		}
		gameCallbacks.OnPurchasedItem(item, receipt, true);
		UpdateItems();
		ShowInfo("tIAPPurchaseDone");
	}

	public virtual void OnStorePurchaseFailed(string sku, string reason)
	{
		DevConsole.Log("IAP: purchase of " + sku + " not completed: " + reason);
		ShowInfo("tIAPPurchaseNotCompleted");
	}

	public virtual void OnRewardVideoWatched()
	{
		GameAdsController.SetVideoRewardLastWatchTime(GameAdsController.eVideoAdRewardType.freeGold);
		gameCallbacks.OnAddGoldReward(rewardVideoGold);
		UpdateItems();
	}

	/// <summary>
	/// Opens the description of a row: the ship panel (with the type's stats) for ship items, the
	/// plain one for the rest.
	/// </summary>
	public virtual void OnClickDescription(int index)
	{
		if (index < 0 || index >= items.Length)
			return;
		CloseDescription();
		selectedItem = index;
		IAPShopItem item = items[index].shopItem;
		IAPItemDescription d = description;
		if (item.sku.StartsWith(GameIAPShop_Callbacks.prefix_ship, StringComparison.OrdinalIgnoreCase) && descriptionShip.group && ShipData.Get(item.customValInt1).id == item.customValInt1)
		{
			d = descriptionShip;
			FillShipStats(descriptionShip, item.customValInt1);
		}
		SetActive(d.group, true);
		SetText(d.name, Trl.Get("tName_" + GetSkuForTrl(item.sku)));
		SetText(d.descr, items[index].descriptionText);
		SetText(d.price, Trl.GetFormat(item.type == IAPItemType.GoldPrice ? "tIAPPriceGoldFormat" : "tIAPPriceFormat", PriceText(item)));
		bool canBuy = CanBuy(item);
		SetActive(d.button, canBuy);
		SetActive(d.buttonDisabled, !canBuy);
		FitDescription(d);
	}

	public virtual void OnClickDescriptionBuy()
	{
		int index = selectedItem;
		CloseDescription();
		OnClickBuy(index);
	}

	public virtual void CloseDescription()
	{
		SetActive(description.group, false);
		SetActive(descriptionShip.group, false);
		selectedItem = -1;
	}

	protected virtual void FillShipStats(IAPItemDescriptionShip d, int typeID)
	{
		Manifest m = new Manifest();
		m.Init(eManifest.ship, typeID);
		var ship = ShipData.Get(typeID);
		SetText(d.hull, Ship_Info.HullTextNum(m));
		SetText(d.sails, Ship_Info.SailTextNum(m));
		SetText(d.crew, Ship_Info.CrewTextNum(m));
		SetText(d.cargo, Ship_Info.CargoTextNum(m, false));
		SetText(d.cannons, Ship_Info.GunsTextNum(m));
		SetText(d.speed, "" + ship.speed.x + " kn");
		SetText(d.sideSpeed, "" + ship.speed.y);
		// A steam ship shows its steam speed instead of the dead angle (doubled for both sides).
		SetText(d.deadAngle, ship.steamSpeed > 0 ? "" + ship.steamSpeed + " kn" : "" + (ship.deadAngle * 2) + "°");
		SetText(d.broadsideRatio, Ship_Info.BroadsideRatioTextNum(m));
	}

	/// <summary>
	/// The background (a unit quad beside descr, sized in the scene for one line of text) grows
	/// downward by the height of the text's further lines; the first call records the scene's
	/// layout (initLineSize: the height of one line).
	/// </summary>
	protected virtual void FitDescription(IAPItemDescription d)
	{
		if (!d.bkg || !d.descr || !d.descr.GetComponent<Renderer>())
			return;
		Transform bkg = d.bkg.transform;
		Renderer text = d.descr.GetComponent<Renderer>();
		if (d.initLineSize < 0)
		{
			string s = d.descr.text;
			d.descr.text = "A";
			d.initLineSize = text.bounds.size.y;
			d.descr.text = s;
			d.initBkgScale = bkg.localScale.y;
			d.initBkgPos = bkg.localPosition.y;
		}
		d.descr.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		float extra = Mathf.Max(0f, text.bounds.size.y - d.initLineSize);
		if (bkg.parent)
			extra /= bkg.parent.lossyScale.y;
		Vector3 scale = bkg.localScale;
		scale.y = d.initBkgScale + extra;
		bkg.localScale = scale;
		Vector3 pos = bkg.localPosition;
		pos.y = d.initBkgPos - extra / 2;
		bkg.localPosition = pos;
	}

	/// <summary>
	/// One premium item of the player's choice granted from elsewhere (a "*" cloud item): the next
	/// store item picked in this shop is given free. Kept in PlayerPrefs until picked.
	/// </summary>
	public virtual void AddFreeBonusItemFromOtherSource()
	{
		PlayerPrefs.SetInt(freeBonusItemsKey, GetFreeBonusItemsCount() + 1);
		PlayerPrefs.Save();
		if (gameObject.activeInHierarchy)
			UpdateItems();
	}

	public static int GetFreeBonusItemsCount()
	{
		return PlayerPrefs.GetInt(freeBonusItemsKey, 0);
	}

	/// <summary>
	/// The offer wall's double-reward promotion is announced only while the wall is available
	/// (ShipControl then waits for the wall).
	/// </summary>
	public virtual bool IsShowOfferWallDoublePromotionInfo()
	{
		return GameAdsController.IsIronSourceOfferWallAvailable();
	}

	/// <summary>
	/// The free-gold hint (GameIAPShop_Tooltip) may show while the shop offers gold for a reward
	/// video.
	/// </summary>
	public virtual bool CanShowFreeGoldTooltip()
	{
		return gameCallbacks.FindIAPShopItemFromSku(GameIAPShop_Callbacks.sku_fake_reward) != null;
	}

	/// <summary>
	/// The part of a SKU that names it in the texts ("tName_" + it, "tDescr_" + it): without the
	/// store prefix, in lower case ("sku_pirates_gold_500" gives "gold_500").
	/// </summary>
	public static string GetSkuForTrl(string sku)
	{
		if (sku.StartsWith(GameIAPShop_Callbacks.prefix, StringComparison.OrdinalIgnoreCase))
			sku = sku.Substring(GameIAPShop_Callbacks.prefix.Length);
		return sku.ToLowerInvariant();
	}

	protected virtual void ShowInfo(string key)
	{
		SetText(infoText, Trl.Get(key));
	}

	protected static void SetText(TextMesh text, string s)
	{
		if (text)
			text.text = s;
	}

	protected static void SetActive(GameObject go, bool active)
	{
		if (go)
			go.SetActive(active);
	}
}
