using UnityEngine;
using System;

/// <summary>
/// The game's side of the ads: banner, reward videos and the offer wall. No ad network is part of
/// this build: no video or wall is ever available, so no reward is
/// given by them and no banner is shown; the game keeps the count of open banner-free windows.
/// </summary>
public static class GameAdsController
{
	public enum eVideoAdRewardType
	{
		freeGold,
		freeShipUpgrade,
		missionEmergencyAmmo
	}

	/// <summary>
	/// Windows open now that want no banner (GameAdsBannerOff).
	/// </summary>
	public static int bannerOffCount { get; private set; }

	public static bool AdsAreActive()
	{
		return false;
	}

	public static bool IsAvailableRewardVideoAd()
	{
		return false;
	}

	/// <summary>
	/// No video is ever watched, so no reward waits out a cool-down.
	/// </summary>
	public static bool IsWatchVideoRewardPossible(eVideoAdRewardType type)
	{
		return true;
	}

	public static void SetVideoRewardLastWatchTime(eVideoAdRewardType type)
	{
	}

	/// <summary>
	/// Shows a reward video; rewardCallback would be called once it was watched. There is no
	/// video: nothing is shown and no reward given.
	/// </summary>
	public static void ShowRewardVideoAd(Action rewardCallback, eVideoAdRewardType type)
	{
		Debug.Log("GameAdsController: no reward video for " + type);
	}

	public static bool IsIronSourceOfferWallAvailable()
	{
		return false;
	}

	public static void ShowIronSourceOfferWall()
	{
		Debug.Log("GameAdsController: no offer wall");
	}

	public static void OnEnterBannerOff()
	{
		bannerOffCount++;
	}

	public static void OnLeaveBannerOff()
	{
		if (bannerOffCount > 0)
			bannerOffCount--;
	}
}
