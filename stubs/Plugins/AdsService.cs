// Stand-in for the ad network (banner, reward videos and the offer wall; the service is not
// rebuilt here): no ad is ever loaded, so nothing is ready, a show request is refused, no reward
// is reported and no banner is shown.
using System;
using UnityEngine;

namespace AdServices
{
    public static class AdsService
    {
        /// <summary>True while a banner is on screen; never, as no banner is ever loaded.</summary>
        public static bool bannerVisible { get; private set; }

        /// <summary>Whether an ad network is connected; none is.</summary>
        public static bool IsConnected()
        {
            return false;
        }

        public static bool IsRewardVideoReady()
        {
            return false;
        }

        public static bool IsOfferWallReady()
        {
            return false;
        }

        /// <summary>
        /// Shows a reward video and calls onRewarded when it was watched to the end. No video is
        /// loaded: refused, onRewarded is never called.
        /// </summary>
        public static bool ShowRewardVideo(Action onRewarded)
        {
            Debug.Log("AdsService: no reward video loaded");
            return false;
        }

        public static bool ShowOfferWall()
        {
            Debug.Log("AdsService: no offer wall loaded");
            return false;
        }

        public static void SetBannerVisible(bool visible)
        {
            bannerVisible = visible && IsConnected();
        }
    }
}
