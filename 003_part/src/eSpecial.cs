/*
 * Special purchases and flags. The closing num equals the count of entries before it, 15.
 */
using System;

[System.Serializable]
public enum eSpecial
{
	repairKit,
	premiumTowns,
	premiumHouses,
	removedAds,
	gameRulesVersion,
	baseUnderSiege,
	treasureMap,
	flag,
	baseFort,
	premiumCustomization,
	premiumGiftGiver,
	premiumClanLeader,
	sailSymbolsFree,
	sailSymbolsSpecialPromotion1,
	sailSymbolsSpecialPromotion2,
	num
}
