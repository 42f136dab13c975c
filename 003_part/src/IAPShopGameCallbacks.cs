using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// What the premium shop asks of the game (GameIAPShop.gameCallbacks): the items offered for the
/// player's state, giving a bought item, rewards and items from other sources, and the icons.
/// GameIAPShop_Callbacks is this game's answer; it never takes gold, the shop does that.
/// </summary>
[System.Serializable]
public abstract class IAPShopGameCallbacks : MonoBehaviour
{
	public abstract void FillShopItems(List<IAPShopItem> items);

	public abstract float GetPriceMi(float priceUSD);

	public abstract bool PurchaseGiftPack(IAPShopItem item, string purchaseInfo);

	public abstract bool PurchaseGold(IAPShopItem item, string purchaseInfo);

	public abstract bool PurchaseShip(IAPShopItem item, string purchaseInfo);

	public abstract bool PurchaseRepairKit(IAPShopItem item, string purchaseInfo);

	public abstract bool PurchaseMap(IAPShopItem item, string purchaseInfo);

	public abstract bool PurchaseParole(IAPShopItem item, string purchaseInfo);

	public abstract bool PurchaseSkillPoint(IAPShopItem item, string purchaseInfo);

	public abstract bool PurchaseRubin(IAPShopItem item, string purchaseInfo);

	public abstract bool PurchaseStarterPack(IAPShopItem item, string purchaseInfo);

	public abstract bool PurchaseAdvancedPack(IAPShopItem item, string purchaseInfo);

	public abstract bool PurchaseGovernorPack(IAPShopItem item, string purchaseInfo);

	public abstract bool PurchaseNonConsumable(IAPShopItem item, string purchaseInfo);

	/// <summary>
	/// Gives a bought item (through its purchaseItemCallback) and saves; addToPurchaseLog puts it in
	/// the player's purchase log.
	/// </summary>
	public abstract bool OnPurchasedItem(IAPShopItem item, string purchaseInfo, bool addToPurchaseLog);

	public abstract void OnAddGoldReward(int val);

	/// <summary>
	/// The offered item with this SKU (case ignored), or null when the shop does not offer it now.
	/// </summary>
	public abstract IAPShopItem FindIAPShopItemFromSku(string sku);

	public abstract void AddSkuFromOtherSource(string sku, string purchaseInfo);

	public abstract Material GetIconForSku(string sku);
}
