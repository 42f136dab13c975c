/*
 * Groups inspector-assigned scene references for one shop list entry, with enabled and disabled
 * versions of its button and price displays.
 */
using UnityEngine;
using System;

[Serializable]
public class IAPItemObject
{
	public GameObject group;
	public GameObject button;
	public GameObject buttondisabled;
	public GameObject itemIcon;
	public TextMesh name;
	public TextMesh price;
	public TextMesh priceGold;
	public GameObject iconGold;
	public TextMesh priceDisabled;
	public TextMesh priceGoldDisabled;
	public GameObject iconGoldDisabled;
	public GameObject descriptionButton;
	public GameObject nextPos;
	
	/// <summary>
	/// Runtime-only data bound to this entry; NonSerialized keeps it out of saved scene data.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public string descriptionText;
	[NonSerialized]
	[HideInInspector]
	public IAPShopItem shopItem;
	[NonSerialized]
	[HideInInspector]
	public string sku;
}
