using UnityEngine;

/// <summary>
/// One item of the premium shop: its SKU, how it is paid (type) and its price text (money for store
/// items, a number of gold coins for gold-priced ones), whether it can be bought again, its icon, the
/// callback that gives it (Call(item, purchaseInfo) answers whether it was given) and a value for
/// that callback (gold, ship type, map number, party, ...).
/// </summary>
[System.Serializable]
public class IAPShopItem
{
	public string sku;
	public IAPItemType type;
	public bool consumable;
	public string price;
	public Material icon;
	public Boo.Lang.ICallable purchaseItemCallback;
	public int customValInt1;

	/// <summary>
	/// A consumable store item, as the store registers it.
	/// </summary>
	public IAPShopItem(string sku, string price) : this(true, sku, price)
	{
	}

	public IAPShopItem(bool consumable, string sku, string price) : this(IAPItemType.InAppPurchase, consumable, sku, price, null, null, 0)
	{
	}

	public IAPShopItem(IAPItemType type, bool consumable, string sku, string price, Material icon, Boo.Lang.ICallable purchaseItemCallback, int customValInt1)
	{
		this.type = type;
		this.consumable = consumable;
		this.sku = sku;
		this.price = price;
		this.icon = icon;
		this.purchaseItemCallback = purchaseItemCallback;
		this.customValInt1 = customValInt1;
	}
}
