/*
 * Builds the game's in-app shop catalog and applies each purchase to the player's state.
 * FillShopItems produces the list of offers from current player, platform and config state,
 * pairing every item with a PurchaseCallable that wraps one of the Purchase* handlers and an
 * integer parameter in customValInt1. When a purchase completes, OnPurchasedItem tags and
 * Base64-encodes the purchase info, invokes the item's callback, records the purchase only when
 * that callback reports success, and then saves. Lookups by sku (FindIAPShopItemFromSku,
 * AddSkuFromOtherSource) rebuild the same list each time, so what can be found depends on the
 * state at that moment. GetIconForSku maps a sku to one of the inspector-assigned materials by
 * prefix or exact name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Marked serializable so Unity stores the public material fields set on the prefab; the static sku
/// strings are excluded and always come from their initializers.
/// </summary>
[System.Serializable]
public  class GameIAPShop_Callbacks : IAPShopGameCallbacks
{

// Fill these materials in the Unity GUI via the prefab,
// the IAP item gets its image based on its sku

public UnityEngine.Material iconGold;
public UnityEngine.Material iconShip;
public UnityEngine.Material iconMap;
public UnityEngine.Material iconLetter;
public UnityEngine.Material iconSkillPoint;
public UnityEngine.Material iconRepair;
public UnityEngine.Material iconBuildings;
public UnityEngine.Material iconRemoveAds;
public UnityEngine.Material iconGift;
public UnityEngine.Material iconCustomization;
public UnityEngine.Material iconGiftGiver;
public UnityEngine.Material iconClanLeader;
public UnityEngine.Material iconRuby;
public UnityEngine.Material iconStarterPack;
public UnityEngine.Material iconAdvancedPack;
public UnityEngine.Material iconGovernorPack;

/// <summary>
/// Static initializers run in textual order, so prefix must stay declared above every field that
/// concatenates it; moving it lower would leave those fields built from a null prefix.
/// </summary>
[System.NonSerialized] static public string prefix = "sku_pirates_";
/// <summary>
/// The prefix_* fields are only used as case-insensitive StartsWith patterns in GetIconForSku, so
/// any new sku in a family must keep the matching prefix to get the right icon.
/// </summary>
[System.NonSerialized] static public string prefix_gold = prefix + "gold_";
[System.NonSerialized] static public string sku_pirates_gold_500 = prefix + "gold_500";
[System.NonSerialized] static public string sku_pirates_gold_1000 = prefix + "gold_1000";
[System.NonSerialized] static public string sku_pirates_gold_2500 = prefix + "gold_2500";
[System.NonSerialized] static public string sku_pirates_gold_4000 = prefix + "gold_4000";
[System.NonSerialized] static public string sku_pirates_gold_20k = prefix + "gold_20k";
[System.NonSerialized] static public string prefix_skill = prefix + "skill_point_";
[System.NonSerialized] static public string sku_pirates_skill_point_2 = prefix + "skill_point_2";
[System.NonSerialized] static public string sku_pirates_skill_point_5 = prefix + "skill_point_5";
[System.NonSerialized] static public string sku_pirates_skill_point_9 = prefix + "skill_point_9";
[System.NonSerialized] static public string prefix_rubin = prefix + "rubin_";
[System.NonSerialized] static public string sku_pirates_rubin_5 = prefix + "rubin_5";
[System.NonSerialized] static public string sku_pirates_rubin_10 = prefix + "rubin_10";
[System.NonSerialized] static public string prefix_ship = prefix + "ship_";
[System.NonSerialized] static public string sku_pirates_ship_281 = prefix + "ship_281";
[System.NonSerialized] static public string sku_pirates_ship_481 = prefix + "ship_481";
[System.NonSerialized] static public string sku_pirates_ship_681 = prefix + "ship_681";
[System.NonSerialized] static public string sku_pirates_ship_781 = prefix + "ship_781";
[System.NonSerialized] static public string sku_pirates_ship_882 = prefix + "ship_882";
[System.NonSerialized] static public string sku_pirates_ship_981 = prefix + "ship_981";
[System.NonSerialized] static public string sku_pirates_ship_982 = prefix + "ship_982";
[System.NonSerialized] static public string sku_pirates_ship_1081 = prefix + "ship_1081";
[System.NonSerialized] static public string sku_pirates_ship_1181 = prefix + "ship_1181";
[System.NonSerialized] static public string sku_pirates_ship_1182 = prefix + "ship_1182";
[System.NonSerialized] static public string sku_pirates_ship_1281 = prefix + "ship_1281";
[System.NonSerialized] static public string sku_pirates_ship_1282 = prefix + "ship_1282";
[System.NonSerialized] static public string sku_pirates_ship_1283 = prefix + "ship_1283";
[System.NonSerialized] static public string sku_pirates_ship_1285 = prefix + "ship_1285";
[System.NonSerialized] static public string sku_pirates_ship_1701 = prefix + "ship_1701";
[System.NonSerialized] static public string sku_pirates_ship_1981 = prefix + "ship_1981";
[System.NonSerialized] static public string sku_pirates_ship_2181 = prefix + "ship_2181";
[System.NonSerialized] static public string sku_pirates_ship_2481 = prefix + "ship_2481";
[System.NonSerialized] static public string sku_pirates_ship_2581 = prefix + "ship_2581";
[System.NonSerialized] static public string sku_pirates_ship_1286 = prefix + "ship_1286";
[System.NonSerialized] static public string sku_pirates_ship_2681 = prefix + "ship_2681";
[System.NonSerialized] static public string sku_pirates_ship_2781 = prefix + "ship_2781";
[System.NonSerialized] static public string prefix_repair_kit = prefix + "repair_kit_";
[System.NonSerialized] static public string sku_pirates_repair_kit_3 = prefix + "repair_kit_3";
[System.NonSerialized] static public string sku_pirates_repair_kit_6 = prefix + "repair_kit_6";
[System.NonSerialized] static public string sku_pirates_repair_kit_9 = prefix + "repair_kit_9";
[System.NonSerialized] static public string prefix_big_pack = prefix + "big_pack_";
[System.NonSerialized] static public string sku_pirates_big_pack_1 = prefix + "big_pack_1";
[System.NonSerialized] static public string sku_pirates_big_pack_2 = prefix + "big_pack_2";
[System.NonSerialized] static public string sku_pirates_all_maps = prefix + "all_maps";
[System.NonSerialized] static public string sku_pirates_base_fort = prefix + "base_fort";
[System.NonSerialized] static public string sku_pirates_premium_customization = prefix + "premium_customization";
[System.NonSerialized] static public string sku_pirates_gift_giver = prefix + "gift_giver";
[System.NonSerialized] static public string sku_pirates_clan_leader = prefix + "clan_leader";
[System.NonSerialized] static public string sku_pirates_premium_towns = prefix + "premium_towns";
[System.NonSerialized] static public string sku_pirates_premium_houses = prefix + "premium_houses";
[System.NonSerialized] static public string sku_pirates_remove_ads = prefix + "remove_ads";
[System.NonSerialized] static public string sku_pirates_starter_pack = prefix + "starter_pack";
[System.NonSerialized] static public string sku_pirates_advanced_pack = prefix + "advanced_pack";
[System.NonSerialized] static public string sku_pirates_governor_pack = prefix + "governor_pack";
[System.NonSerialized] static public string prefix_map = prefix + "map_";
[System.NonSerialized] static public string sku_pirates_map_1 = prefix + "map_1";
[System.NonSerialized] static public string sku_pirates_map_2 = prefix + "map_2";
[System.NonSerialized] static public string sku_pirates_map_3 = prefix + "map_3";
[System.NonSerialized] static public string sku_pirates_map_4 = prefix + "map_4";
[System.NonSerialized] static public string sku_pirates_map_5 = prefix + "map_5";
[System.NonSerialized] static public string sku_pirates_map_6 = prefix + "map_6";
[System.NonSerialized] static public string sku_pirates_map_7 = prefix + "map_7";
[System.NonSerialized] static public string sku_pirates_map_8 = prefix + "map_8";
[System.NonSerialized] static public string sku_pirates_map_9 = prefix + "map_9";
[System.NonSerialized] static public string sku_pirates_map_10 = prefix + "map_10";
[System.NonSerialized] static public string sku_pirates_map_11 = prefix + "map_11";
[System.NonSerialized] static public string sku_pirates_map_12 = prefix + "map_12";
[System.NonSerialized] static public string prefix_parole = prefix + "parole_";
[System.NonSerialized] static public string sku_pirates_parole_1 = prefix + "parole_1";
[System.NonSerialized] static public string sku_pirates_parole_2 = prefix + "parole_2";
[System.NonSerialized] static public string sku_pirates_parole_3 = prefix + "parole_3";
[System.NonSerialized] static public string sku_pirates_parole_4 = prefix + "parole_4";
[System.NonSerialized] static public string sku_pirates_parole_5 = prefix + "parole_5";
[System.NonSerialized] static public string sku_pirates_parole_6 = prefix + "parole_6";
[System.NonSerialized] static public string sku_pirates_parole_7 = prefix + "parole_7";
[System.NonSerialized] static public string sku_pirates_parole_8 = prefix + "parole_8";
[System.NonSerialized] static public string sku_pirates_parole_9 = prefix + "parole_9";
[System.NonSerialized] static public string sku_pirates_parole_10 = prefix + "parole_10";
[System.NonSerialized] static public string sku_pirates_parole_11 = prefix + "parole_11";
[System.NonSerialized] static public string sku_pirates_parole_12 = prefix + "parole_12";
[System.NonSerialized] static public string sku_pirates_parole_13 = prefix + "parole_13"; 
/// <summary>
/// Not built from prefix, and used only for the rewarded-video entry, which has no purchase
/// callback.
/// </summary>
[System.NonSerialized] static public string sku_fake_reward = "sku_fake_reward";

	/// <summary>
	/// Fills the full price list for every sku, independent of player progress, appending to
	/// whatever items already holds. Items built with the extra false argument use the same value
	/// FillShopItems passes for those skus. Only the non-consumable group, the gift giver and the
	/// clan leader entries are conditional here, on a config flag and on the platform.
	/// </summary>
	static public void FillAllIAPShopItems(List<IAPShopItem> items)
	{
		items.AddRange(new IAPShopItem[]{
		new IAPShopItem(sku_pirates_gold_500, "0.99$"),
		new IAPShopItem(sku_pirates_gold_1000, "1.49$/0.99$"),
		new IAPShopItem(sku_pirates_gold_2500, "1.99$"),
		new IAPShopItem(sku_pirates_gold_4000, "2.99$"),
		new IAPShopItem(sku_pirates_gold_20k, "7.99$")            
		});
		items.AddRange(new IAPShopItem[]{
		new IAPShopItem(sku_pirates_skill_point_2, "0.99$"),
		new IAPShopItem(sku_pirates_skill_point_5, "1.99$"),
		new IAPShopItem(sku_pirates_skill_point_9, "2.99$"),
		new IAPShopItem(sku_pirates_rubin_5, "1.99$"),
		new IAPShopItem(sku_pirates_rubin_10, "2.99$")
		});
		items.AddRange(new IAPShopItem[]{
		new IAPShopItem(sku_pirates_ship_281, "0.99$"),
		new IAPShopItem(sku_pirates_ship_481, "0.99$"),
		new IAPShopItem(sku_pirates_ship_681, "1.49$/1.99$"),
		new IAPShopItem(sku_pirates_ship_781, "1.49$/1.99$"),
		new IAPShopItem(sku_pirates_ship_1701, "0.99$"),
		new IAPShopItem(sku_pirates_ship_2181, "3.99$"),
		new IAPShopItem(sku_pirates_ship_2481, "1.99$"),
		new IAPShopItem(sku_pirates_ship_2581, "1.49$/1.99$"),
		new IAPShopItem(sku_pirates_ship_882, "1.99$"),
		new IAPShopItem(sku_pirates_ship_1981, "1.99$"),
		new IAPShopItem(sku_pirates_ship_981, "1.99$"),
		new IAPShopItem(sku_pirates_ship_982, "1.99$"),
		new IAPShopItem(sku_pirates_ship_1081, "2.49$/2.99$"),
		new IAPShopItem(sku_pirates_ship_1181, "2.49$/2.99$"),
		new IAPShopItem(sku_pirates_ship_1182, "2.49$/2.99$"),
		new IAPShopItem(sku_pirates_ship_1281, "2.99$"),
		new IAPShopItem(sku_pirates_ship_1282, "3.49$/3.99$"),
		new IAPShopItem(sku_pirates_ship_1283, "3.49$/3.99$"),
		new IAPShopItem(sku_pirates_ship_1285, "3.49$/3.99$"),
		new IAPShopItem(sku_pirates_ship_1286, "5.49$/5.99$"),
		new IAPShopItem(sku_pirates_ship_2681, "1.99$"),
		new IAPShopItem(sku_pirates_ship_2781, "4.49$/4.99$")
		});
		items.AddRange(new IAPShopItem[]{
		new IAPShopItem(sku_pirates_repair_kit_3, "0.99$"),
		new IAPShopItem(sku_pirates_repair_kit_6, "1.49$/1.99$"),
		new IAPShopItem(sku_pirates_repair_kit_9, "1.99$/2.99$"),
		});
		items.AddRange(new IAPShopItem[]{
		new IAPShopItem(sku_pirates_big_pack_1, "3.99$"),
		new IAPShopItem(sku_pirates_big_pack_2, "5.99$"),
		});
        // When the config value IAPDontUsePacks reads true, the all-maps, premium towns, houses,
        // base fort and customization entries are left out of the catalog entirely.
        if (!GameConfig.GetConfigValueAsBool("IAPDontUsePacks"))
		    items.AddRange(new IAPShopItem[]{
		    new IAPShopItem(false, sku_pirates_all_maps, "1.49$/1.99$"),
		    new IAPShopItem(false, sku_pirates_premium_towns, "0.99$"),
		    new IAPShopItem(false, sku_pirates_premium_houses, "1.49$/1.99$"),
		    new IAPShopItem(false, sku_pirates_base_fort, "1.49$/1.99$"),
		    new IAPShopItem(false, sku_pirates_premium_customization, "1.49$/1.99$"),
		    });
		// The same platform test guards the gift giver offer in FillShopItems; both must change
		// together or the catalog and the live shop will disagree.
		if (!Platform.androidAppsClub && !Platform.androidLeTang && !Platform.iOS && (!Platform.macOsStandalone || Platform.steam)) // Gift Giver
		items.AddRange(new IAPShopItem[]{
		new IAPShopItem(false, sku_pirates_gift_giver, "1.99$"),
		});
		// Matches the platform test on the clan leader offer in FillShopItems.
		if (!Platform.winStore && !Platform.winPhone) // clan leader
		items.AddRange(new IAPShopItem[]{
		new IAPShopItem(false, sku_pirates_clan_leader, "1.99$"),
		});
		items.AddRange(new IAPShopItem[]{
		new IAPShopItem(false, sku_pirates_remove_ads, "1.49$/1.99$"),
		});
		// packs
		items.AddRange(new IAPShopItem[]{
		new IAPShopItem(sku_pirates_starter_pack, "6.99$"),
		new IAPShopItem(sku_pirates_advanced_pack, "9.99$"),
		new IAPShopItem(false, sku_pirates_governor_pack, "6.99$"),
		});
	}

/// <summary>
/// Rebuilds the live offer list from scratch for the current state and appends to items, in a fixed
/// order that decides display order and which duplicate FindIAPShopItemFromSku sees first. Most
/// groups are single-player only; the gold group and the clan leader offer are not. Each item's
/// last argument is stored as customValInt1 and read back by its Purchase* handler. On platforms
/// without an IAP shop, the ternary price strings switch to gold amounts and a final pass turns
/// purchases into gold-priced items.
/// </summary>
public override void FillShopItems(List<IAPShopItem> items)
{
// Offered only when a free-gold rewarded video can be shown; its callback is null, so
// OnPurchasedItem will run no handler for it.
if (!Player.IsInMultiplayerMode() && GameAdsController.IsWatchVideoRewardPossible(GameAdsController.eVideoAdRewardType.freeGold) && GameAdsController.IsAvailableRewardVideoAd())
items.Add(new IAPShopItem(IAPItemType.FreeWatchRewardVideoAd, false, sku_fake_reward, "100", iconGold, null, 0)); // purchaseItemCallback is ignored

	// At most one map is offered: the one right after Player.maxMap, and only if the task gate for
	// it is met. For example with task 27 and maxMap 1 map_2 costs 500; with task 27 and maxMap 2
	// nothing is offered because map_3 needs task 28.
	if (!Player.IsInMultiplayerMode() && Player.task>=18) { // buy maps
		if (Player.maxMap == 0) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_1, "300", iconMap, new PurchaseCallable(PurchaseMap), 1));
		// Nested gates: task 26 unlocks map 2, task 28 unlocks maps 3 to 12.
		if (Player.task>=26) {
		if (Player.maxMap == 1) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_2, "500", iconMap, new PurchaseCallable(PurchaseMap), 2));
		if (Player.task>=28) {
		if (Player.maxMap == 2) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_3, "1000", iconMap, new PurchaseCallable(PurchaseMap), 3));
		if (Player.maxMap == 3) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_4, "1500", iconMap, new PurchaseCallable(PurchaseMap), 4));
		if (Player.maxMap == 4) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_5, "2000", iconMap, new PurchaseCallable(PurchaseMap), 5));
		if (Player.maxMap == 5) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_6, "3500", iconMap, new PurchaseCallable(PurchaseMap), 6));
		if (Player.maxMap == 6) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_7, "5000", iconMap, new PurchaseCallable(PurchaseMap), 7));
		if (Player.maxMap == 7) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_8, "7000", iconMap, new PurchaseCallable(PurchaseMap), 8));
		if (Player.maxMap == 8) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_9, "9000", iconMap, new PurchaseCallable(PurchaseMap), 9));
		if (Player.maxMap == 9) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_10, "12000", iconMap, new PurchaseCallable(PurchaseMap), 10));
		if (Player.maxMap == 10) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_11, "15000", iconMap, new PurchaseCallable(PurchaseMap), 11));
		if (Player.maxMap == 11) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_12, "20000", iconMap, new PurchaseCallable(PurchaseMap), 12));
		}}
	}
		// One parole per party whose reputation is below Reputation.sailor, each at 2000.
		// PurchaseParole casts customValInt1 straight to eParty, so the number passed for each
		// party must equal that party's enum value.
		if (!Player.IsInMultiplayerMode()) { // buy paroles
		if (Player.GetReputation(eParty.british)<Reputation.sailor) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_1, "2000", iconLetter, new PurchaseCallable(PurchaseParole), 1));
		if (Player.GetReputation(eParty.spain)<Reputation.sailor) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_2, "2000", iconLetter, new PurchaseCallable(PurchaseParole), 2));
		if (Player.GetReputation(eParty.french)<Reputation.sailor) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_3, "2000", iconLetter, new PurchaseCallable(PurchaseParole), 3));
		if (Player.GetReputation(eParty.denmark)<Reputation.sailor) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_4, "2000", iconLetter, new PurchaseCallable(PurchaseParole), 4));
		if (Player.GetReputation(eParty.netherland)<Reputation.sailor) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_5, "2000", iconLetter, new PurchaseCallable(PurchaseParole), 5));
			// Later parties additionally require Party.IsAvailable, and the sixth one also
			// requires that SideQuestsManager has not locked it.
			if (Player.GetReputation(eParty.portugal)<Reputation.sailor && Party.IsAvailable(eParty.portugal) && !SideQuestsManager.IsLockedPortugalParole()) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_6, "2000", iconLetter, new PurchaseCallable(PurchaseParole), 6));
			if (Player.GetReputation(eParty.usa)<Reputation.sailor && Party.IsAvailable(eParty.usa)) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_7, "2000", iconLetter, new PurchaseCallable(PurchaseParole), 7));
			if (Player.GetReputation(eParty.haiti)<Reputation.sailor && Party.IsAvailable(eParty.haiti)) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_8, "2000", iconLetter, new PurchaseCallable(PurchaseParole), 8));
			if (Player.GetReputation(eParty.venezuela)<Reputation.sailor && Party.IsAvailable(eParty.venezuela)) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_9, "2000", iconLetter, new PurchaseCallable(PurchaseParole), 9));
			if (Player.GetReputation(eParty.colombia)<Reputation.sailor && Party.IsAvailable(eParty.colombia)) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_10, "2000", iconLetter, new PurchaseCallable(PurchaseParole), 10));
			if (Player.GetReputation(eParty.mexico)<Reputation.sailor && Party.IsAvailable(eParty.mexico)) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_11, "2000", iconLetter, new PurchaseCallable(PurchaseParole), 11));
			if (Player.GetReputation(eParty.panama)<Reputation.sailor && Party.IsAvailable(eParty.panama)) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_12, "2000", iconLetter, new PurchaseCallable(PurchaseParole), 12));
			if (Player.GetReputation(eParty.dominican)<Reputation.sailor && Party.IsAvailable(eParty.dominican)) items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_13, "2000", iconLetter, new PurchaseCallable(PurchaseParole), 13));
	}

	if (!Player.IsInMultiplayerMode()) {
	// IAP Single player
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_rubin_5, (!Platform.noIAPshop)?"1.99$":"2000", iconRuby, new PurchaseCallable(PurchaseRubin), 5));
	// The ten-ruby offer disappears when config value IAP10rubinsOFF reads true.
	if (!GameConfig.GetConfigValueAsBool("IAP10rubinsOFF")) items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_rubin_10, (!Platform.noIAPshop)?"2.99$":"3000", iconRuby, new PurchaseCallable(PurchaseRubin), 10));
	}
	if (!Player.IsInMultiplayerMode()) {
    // customValInt1 selects the content in PurchaseGiftPack: 1 or 2.
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_big_pack_1, (!Platform.noIAPshop)?"3.99$":"4000", iconGift, new PurchaseCallable(PurchaseGiftPack), 1));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_big_pack_2, (!Platform.noIAPshop)?"5.99$":"6000", iconGift, new PurchaseCallable(PurchaseGiftPack), 2));
	}
	
	if (!Player.IsInMultiplayerMode() && Player.special != null) {
    	// Remove-ads is shown only while not already owned and while ads are actually active.
    	if (Player.special.HasRemovedAds()==false && GameAdsController.AdsAreActive()) items.Add(new IAPShopItem(IAPItemType.InAppPurchase, false, sku_pirates_remove_ads, (!Platform.noIAPshop)?"1.49$/1.99$":"1500", iconRemoveAds, new PurchaseCallable(PurchaseNonConsumable), 1));
	}
	
	// Each non-consumable is listed only while its flag on Player.special is still unset, so an
	// owned item vanishes from the shop on the next rebuild.
	if (!Player.IsInMultiplayerMode() && Player.special != null) {
	if (Player.special.HasPremiumTowns()==false) items.Add(new IAPShopItem(IAPItemType.InAppPurchase, false, sku_pirates_premium_towns, (!Platform.noIAPshop)?"0.99$":"1000", iconMap, new PurchaseCallable(PurchaseNonConsumable), 1));
	if (Player.special.HasPremiumHouses()==false) items.Add(new IAPShopItem(IAPItemType.InAppPurchase, false, sku_pirates_premium_houses, (!Platform.noIAPshop)?"1.49$/1.99$":"1500", iconBuildings, new PurchaseCallable(PurchaseNonConsumable), 1));
	if (Player.special.HasBaseFort()==false) items.Add(new IAPShopItem(IAPItemType.InAppPurchase, false, sku_pirates_base_fort, (!Platform.noIAPshop)?"1.49$/1.99$":"1500", iconBuildings, new PurchaseCallable(PurchaseNonConsumable), 1));
	if (Player.special.HasPremiumCustomization()==false) items.Add(new IAPShopItem(IAPItemType.InAppPurchase, false, sku_pirates_premium_customization, (!Platform.noIAPshop)?"1.49$/1.99$":"1500", iconCustomization, new PurchaseCallable(PurchaseNonConsumable), 1));
	}
	
	// Gift giver needs all the platform conditions plus single-player mode and a non-null
	// Player.special.
	if (!Platform.androidAppsClub && !Platform.androidLeTang && !Platform.iOS && (!Platform.macOsStandalone || Platform.steam) && !Player.IsInMultiplayerMode() && Player.special != null)
	if (!Player.special.HasPremiumGiftGiver()) items.Add(new IAPShopItem(IAPItemType.InAppPurchase, false, sku_pirates_gift_giver, (!Platform.noIAPshop)?"1.99$":"2000", iconGiftGiver, new PurchaseCallable(PurchaseNonConsumable), 1));

// Not gated by multiplayer mode, unlike most groups; the block still runs without an IAP shop when
// Platform.amazonUnderground is set.
if (!Platform.noIAPshop || Platform.amazonUnderground )
{
	// The 500-gold offer is only for players below level 5; customValInt1 is the exact gold amount
	// PurchaseGold adds.
	if (Player.GetLevel()<5) items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_gold_500, (!Platform.noIAPshop)?"0.99$":"500", iconGold, new PurchaseCallable(PurchaseGold), 500));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_gold_1000, (!Platform.noIAPshop)?"1.49$/1.99$":"1000", iconGold, new PurchaseCallable(PurchaseGold), 1000));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_gold_2500, (!Platform.noIAPshop)?"1.99$":"2500", iconGold, new PurchaseCallable(PurchaseGold), 2500));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_gold_4000, (!Platform.noIAPshop)?"2.99$":"4000", iconGold, new PurchaseCallable(PurchaseGold), 4000));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_gold_20k, (!Platform.noIAPshop)?"7.99$":"20000", iconGold, new PurchaseCallable(PurchaseGold), 20000));
}

	// customValInt1 is the number of skill points added.
	if (!Player.IsInMultiplayerMode()) {
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_skill_point_2, (!Platform.noIAPshop)?"0.99$":"1500", iconSkillPoint, new PurchaseCallable(PurchaseSkillPoint), 2));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_skill_point_5, (!Platform.noIAPshop)?"1.99$":"3000", iconSkillPoint, new PurchaseCallable(PurchaseSkillPoint), 5));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_skill_point_9, (!Platform.noIAPshop)?"2.99$":"5000", iconSkillPoint, new PurchaseCallable(PurchaseSkillPoint), 9));
	}

	// customValInt1 is the number of repair kits added; the 3-kit sku exists in the catalog but is
	// not offered here.
	if (!Player.IsInMultiplayerMode()) {
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_repair_kit_6, (!Platform.noIAPshop)?"1.49$/1.99$":"1500", iconRepair, new PurchaseCallable(PurchaseRepairKit), 6));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_repair_kit_9, (!Platform.noIAPshop)?"1.99$/2.99$":"2000", iconRepair, new PurchaseCallable(PurchaseRepairKit), 9));

	}	
	// Clan leader can be offered in multiplayer too, but only below
	// MultiplayerConfig.freeCreateClanExpLevel and while not owned.
	if (!Platform.winStore && !Platform.winPhone && Player.special != null)
    if (Player.special.HasPremiumClanLeader()==false && Player.GetLevel()<MultiplayerConfig.freeCreateClanExpLevel) items.Add(new IAPShopItem(IAPItemType.InAppPurchase, false, sku_pirates_clan_leader, (!Platform.noIAPshop)?"1.99$":"2000", iconClanLeader, new PurchaseCallable(PurchaseNonConsumable), 1));

	// Starter and advanced packs are always listed in single player with a non-null
	// Player.special; the governor pack depends on the count below.
	if (!Player.IsInMultiplayerMode() && Player.special != null)
	{ // premium packs
		// x counts the seven non-consumables the player does not own yet, the same seven flags
		// PurchaseGovernorPack sets.
		int x = 0;
		if (!Player.special.HasPremiumTowns()) x++;
		if (!Player.special.HasPremiumHouses()) x++;
		if (!Player.special.HasBaseFort()) x++;
		if (!Player.special.HasRemovedAds()) x++;
		if (!Player.special.HasPremiumCustomization()) x++;
		if (!Player.special.HasPremiumGiftGiver()) x++;
		if (!Player.special.HasPremiumClanLeader()) x++;
		// customValInt1 is 0 because the pack handlers ignore it and grant fixed contents.
		items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_starter_pack, (!Platform.noIAPshop)?"6.99$":"7000", iconStarterPack, new PurchaseCallable(PurchaseStarterPack), 0));
		// Governor pack appears only with at least four unowned flags; owning towns, houses, fort
		// and ads gives x = 3, so it is hidden.
		if (x>=4) items.Add(new IAPShopItem(IAPItemType.InAppPurchase, false, sku_pirates_governor_pack, (!Platform.noIAPshop)?"6.99$":"7000", iconGovernorPack, new PurchaseCallable(PurchaseGovernorPack), 0));
		items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_advanced_pack, (!Platform.noIAPshop)?"9.99$":"10000", iconAdvancedPack, new PurchaseCallable(PurchaseAdvancedPack), 0));
	}
	
	// customValInt1 is the ship id that PurchaseShip looks up in ShipData, so it must equal the
	// number in the sku.
	if (!Player.IsInMultiplayerMode()) {
	// IAP Single player
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_281, (!Platform.noIAPshop)?"0.99$":"1000", iconShip, new PurchaseCallable(PurchaseShip), 281));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_481, (!Platform.noIAPshop)?"0.99$":"1000", iconShip, new PurchaseCallable(PurchaseShip), 481));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_681, (!Platform.noIAPshop)?"1.49$/1.99$":"1500", iconShip, new PurchaseCallable(PurchaseShip), 681));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_781, (!Platform.noIAPshop)?"1.49$/1.99$":"1500", iconShip, new PurchaseCallable(PurchaseShip), 781));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_2181, (!Platform.noIAPshop)?"3.99$":"4000", iconShip, new PurchaseCallable(PurchaseShip), 2181));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_1701, (!Platform.noIAPshop)?"0.99$":"1000", iconShip, new PurchaseCallable(PurchaseShip), 1701));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_2581, (!Platform.noIAPshop)?"1.49$/1.99$":"1500", iconShip, new PurchaseCallable(PurchaseShip), 2581));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_882, (!Platform.noIAPshop)?"1.99$":"2000", iconShip, new PurchaseCallable(PurchaseShip), 882));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_1981, (!Platform.noIAPshop)?"1.99$":"2000", iconShip, new PurchaseCallable(PurchaseShip), 1981));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_982, (!Platform.noIAPshop)?"1.99$":"2000", iconShip, new PurchaseCallable(PurchaseShip), 982));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_981, (!Platform.noIAPshop)?"1.99$":"2000", iconShip, new PurchaseCallable(PurchaseShip), 981));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_2481, (!Platform.noIAPshop)?"1.99$":"2000", iconShip, new PurchaseCallable(PurchaseShip), 2481));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_1081, (!Platform.noIAPshop)?"2.49$/2.99$":"2500", iconShip, new PurchaseCallable(PurchaseShip), 1081));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_1181, (!Platform.noIAPshop)?"2.49$/2.99$":"2500", iconShip, new PurchaseCallable(PurchaseShip), 1181));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_1182, (!Platform.noIAPshop)?"2.49$/2.99$":"2500", iconShip, new PurchaseCallable(PurchaseShip), 1182));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_1281, (!Platform.noIAPshop)?"2.99$":"3000", iconShip, new PurchaseCallable(PurchaseShip), 1281));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_1282, (!Platform.noIAPshop)?"3.49$/3.99$":"3500", iconShip, new PurchaseCallable(PurchaseShip), 1282));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_1283, (!Platform.noIAPshop)?"3.49$/3.99$":"3500", iconShip, new PurchaseCallable(PurchaseShip), 1283));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_1285, (!Platform.noIAPshop)?"3.49$/3.99$":"3500", iconShip, new PurchaseCallable(PurchaseShip), 1285));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_1286, (!Platform.noIAPshop)?"5.49$/5.99$":"6000", iconShip, new PurchaseCallable(PurchaseShip), 1286));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_2681, (!Platform.noIAPshop)?"1.99$":"2000", iconShip, new PurchaseCallable(PurchaseShip), 2681));
    items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_2781, (!Platform.noIAPshop)?"4.49$/4.99$":"5000", iconShip, new PurchaseCallable(PurchaseShip), 2781));
	}
	
	// Runs last so it also catches every InAppPurchase item added above, including the gold group;
	// the free video item keeps its own type.
	if (Platform.noIAPshop) 
	{ // all items must become IAPItemType.GoldPrice
		// Changes the items in place; no item is added or removed, so indexes stay valid.
		for (int i=0; i<items.Count; i++)
		if (items[i].type==IAPItemType.InAppPurchase) items[i].type = IAPItemType.GoldPrice;
	}
	
}

/// <summary>
/// Rounds a dollar price to whole cents: 0.999 becomes 99.9, rounds to 100, and returns 1.0.
/// </summary>
public override float GetPriceMi(float priceUSD)
{
int k = UnityEngine.Mathf.RoundToInt(priceUSD*100);
return k/100.0f;
}

/// <summary>
/// Assumes Player.special is set. Value 1 grants 8 kits, 3 points, 1000 gold; value 2 grants 15
/// kits, 6 points, 3000 gold; both also set premium towns.
/// </summary>
public override bool PurchaseGiftPack(IAPShopItem item, string purchaseInfo)
{
if (item.customValInt1==1)
  {
  Player.special.AddRepairKit(8);
  Player.AddSkillPoints(3);
  Player.AddGold(1000);
  Player.special.SetPremiumTowns();
  }
if (item.customValInt1==2)
  {
  Player.special.AddRepairKit(15);
  Player.AddSkillPoints(6);
  Player.AddGold(3000);
  Player.special.SetPremiumTowns();
  }
  // Any other value grants nothing but still reports success, so the purchase would still be
  // logged.
  return true;
}

/// <summary>
/// Adds exactly customValInt1 gold, e.g. 2500 for the 2500-gold item.
/// </summary>
public override bool PurchaseGold(IAPShopItem item, string purchaseInfo)
{
int num = item.customValInt1;
Player.AddGold(num);
return true;
}

/// <summary>
/// Returns false when the id has no ship, which stops OnPurchasedItem from logging the purchase.
/// </summary>
public override bool PurchaseShip(IAPShopItem item, string purchaseInfo)
{
int id = item.customValInt1;
// Both a missing entry and one whose own id differs from the requested id count as not found.
if (ShipData.Get(id)==null || ShipData.Get(id).id!=id) 
 {
 DevConsole.Log("IAP: Not found ship "+id+" bought as "+item.sku);
 Debug.LogError("IAP: Not found ship "+id+" bought as "+item.sku);
 return false;
 }
// purchaseInfo is passed on as received; through OnPurchasedItem this is the Base64 string of sku,
// store tag and original info.
Player.CreateBoughtShip(id, purchaseInfo);
return true;
}

/// <summary>
/// Assumes Player.special is set; adds customValInt1 kits.
/// </summary>
public override bool PurchaseRepairKit(IAPShopItem item, string purchaseInfo)
{
int num = item.customValInt1;
Player.special.AddRepairKit(num);
return true;
}

/// <summary>
/// Only ever raises maxMap; reports false when the player already has this map or a later one, e.g.
/// maxMap 5 buying map 3.
/// </summary>
public override bool PurchaseMap(IAPShopItem item, string purchaseInfo)
{
int num = item.customValInt1;
if (Player.maxMap<num)
   {
   Player.maxMap = num;
   return true;
   }
   return false;
}

/// <summary>
/// customValInt1 is cast directly to eParty, matching the numbers FillShopItems assigned.
/// </summary>
public override bool PurchaseParole(IAPShopItem item, string purchaseInfo)
{
int num = item.customValInt1;
Player.ClearReputation((eParty)num);
return true;
}

public override bool PurchaseSkillPoint(IAPShopItem item, string purchaseInfo)
{
int num = item.customValInt1;
Player.AddSkillPoints(num);
return true;
}

/// <summary>
/// Passes the ruby count in customValInt1 to Player.PurchaseRubies.
/// </summary>
public override bool PurchaseRubin(IAPShopItem item, string purchaseInfo)
{
int num = item.customValInt1;
Player.PurchaseRubies(num);
return true;
}

/// <summary>
/// Grants fixed contents and ignores customValInt1: ship 1282, 5 skill points, 2500 gold and 10
/// repair kits.
/// </summary>
public override bool PurchaseStarterPack(IAPShopItem item, string purchaseInfo)
{
Player.CreateBoughtShip(1282, purchaseInfo);
Player.AddSkillPoints(5);
Player.AddGold(2500);
Player.special.AddRepairKit(10);
return true;
}

/// <summary>
/// Fixed contents: ship 1286, 10 skill points, 5000 gold, 20 repair kits and 5 rubies.
/// </summary>
public override bool PurchaseAdvancedPack(IAPShopItem item, string purchaseInfo)
{
Player.CreateBoughtShip(1286, purchaseInfo);
Player.AddSkillPoints(10);
Player.AddGold(5000);
Player.special.AddRepairKit(20);
Player.PurchaseRubies(5);
return true;
}

/// <summary>
/// Sets all seven flags counted in FillShopItems, so after this purchase x is 0 and the governor
/// pack is no longer listed.
/// </summary>
public override bool PurchaseGovernorPack(IAPShopItem item, string purchaseInfo)
{
Player.special.SetPremiumTowns();
Player.special.SetPremiumHouses();
Player.special.SetBaseFort();
Player.special.SetRemovedAds();
Player.special.SetPremiumCustomization();
Player.special.SetPremiumClanLeader();
Player.special.SetPremiumGiftGiver();
return true;
}

/// <summary>
/// Central entry for a completed purchase: it tags and encodes the info, runs the item's handler,
/// logs the purchase only on success and saves. It returns true in every case, including when the
/// item has no callback or the handler fails.
/// </summary>
public override bool OnPurchasedItem(IAPShopItem item, string purchaseInfo, bool addToPurchaseLog)
{
DevConsole.Log("IAP: callback OnPurchasedItem "+item.sku);

// The store tag is chosen by the first matching platform flag; anything not matched earlier falls
// to the last tag.
string store = string.Empty;
if (Platform.amazon) store = "AMAZON";
else
if (Platform.androidAppsClub) store = "APPSCLUB";
else
if (Platform.androidLeTang) store = "HUAWEI";
else
store = "GOOGLE";
// Example: sku_pirates_gold_1000 with info T on a platform matching none of the earlier flags
// becomes sku_pirates_gold_1000|GOOGLE|T before encoding.
purchaseInfo = item.sku +"|"+store+"|"+purchaseInfo;
// The encoded string, not the raw info, is what the handler receives and what goes into the
// purchase log.
purchaseInfo = CloudSave_Utils.EncodeBase64(purchaseInfo);

// Items with a null callback, such as the free video reward, skip straight to the save.
if (item.purchaseItemCallback!=null)
   {
   // The arguments must be the item first and the string second, since PurchaseCallable casts them
   // in that order.
   object result = item.purchaseItemCallback.Call(new object[]{item, purchaseInfo});
   // Runs after every multiplayer callback, whether or not the handler succeeded.
   if (Player.IsInMultiplayerMode()) Player.AfterTransationInMultiplayerShop();
   // The handler's bool arrives boxed as object, so it is converted through the Boo runtime before
   // testing.
   if (Boo.Lang.Runtime.RuntimeServices.ToBool(result)) 
      {
      if (addToPurchaseLog) Player.AddInAppPurchaseLog(purchaseInfo);
      }
   }

// Saves even when nothing was granted, so the state after every purchase attempt is written at
// once.
Player.SaveImmediatelyAfterImportantChange();
return true;
}

/// <summary>
/// Adds the reward gold directly and uses the reward save path rather than the immediate one used
/// for purchases.
/// </summary>
public override void OnAddGoldReward(int val)
{
DevConsole.Log("IAP: callback OnAddGoldReward "+val);
Player.AddGold(val);
Player.SaveAfterReward();
}

/// <summary>
/// Dispatches on exact, case-sensitive sku equality. The result is true only when the item was not
/// owned before; for the flag items the setter runs either way, so the flag is set afterwards. An
/// unknown sku changes nothing and returns false.
/// </summary>
public override  bool PurchaseNonConsumable(IAPShopItem item, string purchaseInfo)
{
bool ok = false;

if (item.sku==sku_pirates_all_maps) 
   {
   // All-maps raises maxMap to 7 only when it is below 7; a player already at 7 or higher keeps
   // their value and gets false.
   ok = (Player.maxMap<7);
   if (ok) Player.maxMap=7;
   }
else
if (item.sku==sku_pirates_premium_towns)
   {
   // ok is read before the setter runs, so it reflects ownership prior to this purchase.
   ok = (!Player.special.HasPremiumTowns());
   Player.special.SetPremiumTowns();
   }
else
if (item.sku==sku_pirates_premium_houses)
   {
   ok = (!Player.special.HasPremiumHouses());
   Player.special.SetPremiumHouses();
   }
else
if (item.sku==sku_pirates_base_fort)
   {
   ok = (!Player.special.HasBaseFort());
   Player.special.SetBaseFort();
   }
else
if (item.sku==sku_pirates_remove_ads)
   {
   ok = (!Player.special.HasRemovedAds());
   Player.special.SetRemovedAds();
   }
else
if (item.sku==sku_pirates_premium_customization)
   {
   ok = (!Player.special.HasPremiumCustomization());
   Player.special.SetPremiumCustomization();
   }
else
if (item.sku==sku_pirates_gift_giver)
   {
   ok = (!Player.special.HasPremiumGiftGiver());
   Player.special.SetPremiumGiftGiver();
   }
else
if (item.sku==sku_pirates_clan_leader)
   {
   ok = (!Player.special.HasPremiumClanLeader());
   Player.special.SetPremiumClanLeader();
   }

return ok;
}

/// <summary>
/// Builds a fresh list for the current state and returns the first case-insensitive sku match, or
/// null. Items offered only in some states are found only then; map_3, for instance, is found only
/// while maxMap is 2 and task is at least 28.
/// </summary>
public override IAPShopItem FindIAPShopItemFromSku(string sku)
{
List<IAPShopItem> lst = new List<IAPShopItem>();
// Reuses FillShopItems so lookups see exactly the items, callbacks and customValInt1 values the
// shop would show now.
FillShopItems(lst);
for (int i=0;i<lst.Count;i++)
if (string.Equals(lst[i].sku,sku,StringComparison.OrdinalIgnoreCase))
    {
    return lst[i];
    }
// Null when the sku is not currently offered, including skus that exist in the catalog but are
// hidden in this state.
return null;
}

/// <summary>
/// Replays a purchase that arrived without a shop item, logging it to the purchase history; a sku
/// not offered right now is only reported to the dev console and grants nothing.
/// </summary>
public override void AddSkuFromOtherSource(string sku, string purchaseInfo)
{
DevConsole.Log("IAP: AddSkuFromOtherSource "+sku);
List<IAPShopItem> lst = new List<IAPShopItem>();
FillShopItems(lst);
// FindIAPShopItemFromSku rebuilds its own list, so the result reflects state at this exact moment.
IAPShopItem item = FindIAPShopItemFromSku(sku);
if (item==null) DevConsole.Log("IAP: AddSkuFromOtherSource - not found "+sku);
          else OnPurchasedItem(item,purchaseInfo, true);
}

/// <summary>
/// Family prefixes are tested first, case-insensitively, then exact names of the single skus; an
/// unknown sku is logged as an error and shown with the gold icon.
/// </summary>
public override UnityEngine.Material GetIconForSku(string sku)
{
UnityEngine.Material mat;
// The literal "*" maps to the gold icon before any prefix test.
if (sku=="*") 
 {
 mat = iconGold;
 }
else
if (sku.StartsWith(prefix_gold,StringComparison.OrdinalIgnoreCase))
 {
 mat = iconGold;
 }
else
if (sku.StartsWith(prefix_ship,StringComparison.OrdinalIgnoreCase))
 {
 mat = iconShip;
 }
else
if (sku.StartsWith(prefix_repair_kit,StringComparison.OrdinalIgnoreCase))
 {
 mat = iconRepair;
 }
else
if (sku.StartsWith(prefix_map,StringComparison.OrdinalIgnoreCase))
 {
 mat = iconMap;
 }
else
if (sku.StartsWith(prefix_skill,StringComparison.OrdinalIgnoreCase))
 {
 mat = iconSkillPoint;
 }
else
if (sku.StartsWith(prefix_rubin,StringComparison.OrdinalIgnoreCase))
 {
 mat = iconRuby;
 }
else
if (sku.StartsWith(prefix_big_pack,StringComparison.OrdinalIgnoreCase))
 {
 mat = iconGift;
 }
else
if (sku.StartsWith(prefix_parole,StringComparison.OrdinalIgnoreCase))
 {
 mat = iconLetter;
 }
else
{
// Reached only when no family prefix matched; these skus carry no family prefix, so their order
// among themselves does not matter.
if (string.Equals(sku,sku_pirates_premium_customization,StringComparison.OrdinalIgnoreCase))
 {
 mat = iconCustomization;
 } 
else
if (string.Equals(sku,sku_pirates_gift_giver,StringComparison.OrdinalIgnoreCase))
 {
 mat = iconGiftGiver;
 }
else
if (string.Equals(sku,sku_pirates_clan_leader,StringComparison.OrdinalIgnoreCase))
 {
 mat = iconClanLeader;
 }
else
if (string.Equals(sku,sku_pirates_remove_ads,StringComparison.OrdinalIgnoreCase))
 {
 mat = iconRemoveAds;
 }
else
if (string.Equals(sku,sku_pirates_all_maps,StringComparison.OrdinalIgnoreCase))
 {
 mat = iconMap;
 }
else
if (string.Equals(sku,sku_pirates_base_fort,StringComparison.OrdinalIgnoreCase))
 {
 mat = iconBuildings;
 }
else
if (string.Equals(sku,sku_pirates_premium_towns,StringComparison.OrdinalIgnoreCase))
 {
 mat = iconMap;
 }
else
if (string.Equals(sku,sku_pirates_premium_houses,StringComparison.OrdinalIgnoreCase))
 {
 mat = iconBuildings;
 }
else
if (string.Equals(sku,sku_pirates_starter_pack,StringComparison.OrdinalIgnoreCase))
 {
 mat = iconStarterPack;
 }
else
if (string.Equals(sku,sku_pirates_advanced_pack,StringComparison.OrdinalIgnoreCase))
 {
 mat = iconAdvancedPack;
 }
else
if (string.Equals(sku,sku_pirates_governor_pack,StringComparison.OrdinalIgnoreCase))
 {
 mat = iconGovernorPack;
 }
else
  {
  // Logs but still returns a usable material so the caller never gets an unassigned result from
  // this branch.
  Debug.LogError("GetIconForSku - unknown sku "+sku);
  mat = iconGold;
  }
}
return mat; 
}

public override void Main()
{
}

// wraps a purchase handler so that it can be stored as the item's callback
private class PurchaseCallable : Boo.Lang.ICallable
{
/// <summary>
/// Handler with the same signature as the Purchase* methods, so any of them can be wrapped by
/// method group.
/// </summary>
Func<IAPShopItem, string, bool> handler;

public PurchaseCallable(Func<IAPShopItem, string, bool> handler)
{
this.handler = handler;
}

/// <summary>
/// Expects args[0] to be an IAPShopItem and args[1] a string, and returns the handler's bool boxed
/// as object for OnPurchasedItem to convert.
/// </summary>
public object Call(object[] args)
{
return handler((IAPShopItem)args[0], (string)args[1]);
}
}
}
