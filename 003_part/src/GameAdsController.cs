using UnityEngine;
using System;
using System.Collections.Generic;
using AdServices;

/// <summary>
/// The game's side of the ads: banner, reward videos and the offer wall. What is available comes
/// from the ad service (AdsService); the game keeps the reward cool-downs and the count of open
/// banner-free windows.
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
	/// When each reward was last watched (Time.unscaledTime); a reward is offered again only
	/// after GameConfig RewardVideoCooldownSec.
	/// </summary>
	static Dictionary<eVideoAdRewardType, float> lastWatchTime = new Dictionary<eVideoAdRewardType, float>();

	/// <summary>
	/// Windows open now that want no banner (GameAdsBannerOff).
	/// </summary>
	public static int bannerOffCount { get; private set; }

	/// <summary>
	/// Ads are shown: an ad network is connected and the player has not bought their removal.
	/// </summary>
	public static bool AdsAreActive()
	{
		if (Player.special != null && Player.special.HasRemovedAds())
			return false;
		return AdsService.IsConnected();
	}

	public static bool IsAvailableRewardVideoAd()
	{
		return AdsService.IsRewardVideoReady();
	}

	public static bool IsWatchVideoRewardPossible(eVideoAdRewardType type)
	{
		float time;
		if (!lastWatchTime.TryGetValue(type, out time))
			return true;
		return Time.unscaledTime - time >= GameConfig.GetConfigValueAsInt("RewardVideoCooldownSec");
	}

	public static void SetVideoRewardLastWatchTime(eVideoAdRewardType type)
	{
		lastWatchTime[type] = Time.unscaledTime;
	}

	/// <summary>
	/// Shows a reward video; rewardCallback is called once it was watched. Without a video nothing
	/// is shown and no reward given.
	/// </summary>
	public static void ShowRewardVideoAd(Action rewardCallback, eVideoAdRewardType type)
	{
		if (!IsAvailableRewardVideoAd() || !IsWatchVideoRewardPossible(type))
		{
			Debug.Log("GameAdsController: no reward video for " + type);
			return;
		}
		AdsService.ShowRewardVideo(rewardCallback);
	}

	public static bool IsIronSourceOfferWallAvailable()
	{
		return AdsService.IsOfferWallReady();
	}

	public static void ShowIronSkyOfferWall()
	{
		if (!IsIronSourceOfferWallAvailable())
		{
			Debug.Log("GameAdsController: no offer wall");
			return;
		}
		AdsService.ShowOfferWall();
	}

	public static void OnEnterBannerOff()
	{
		bannerOffCount++;
		AdsService.SetBannerVisible(AdsAreActive() && bannerOffCount == 0);
	}

	public static void OnLeaveBannerOff()
	{
		if (bannerOffCount > 0)
			bannerOffCount--;
		AdsService.SetBannerVisible(AdsAreActive() && bannerOffCount == 0);
	}
}
