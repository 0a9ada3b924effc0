// Stand-in for the publisher SDK's ad service (ELBELIA.AdsManager): no ad network; every ad is
// available, opens and closes at once, and every rewarded video counts as viewed.
using System;
using HM;
using UnityEngine;

namespace ELBELIA
{
    public enum AnalyticsNetwork
    {
        ForPurchases
    }

    public class AdsManager : HMSingleton<AdsManager>
    {
        public const string RewardedPlace = "rewarded";

        public static event Action OnFullscreenStarted;
        public static event Action OnFullscreenFinished;

        // Test hook: whether a banner is up.
        public bool BannerShowing { get; private set; }

        public void Initialize()
        {
            Debug.Log("Ads: initialized");
        }

        public void UpdateSettings()
        {
            Debug.Log("Ads: settings updated");
        }

        public void ShowBanner()
        {
            BannerShowing = true;
            Debug.Log("Ads: banner shown");
        }

        public void CancelBanner()
        {
            BannerShowing = false;
            Debug.Log("Ads: banner hidden");
        }

        public bool StartAdAtPlace(string place)
        {
            Debug.Log("Ads: fullscreen ad at " + place);
            OnFullscreenStarted?.Invoke();
            OnFullscreenFinished?.Invoke();
            return true;
        }

        public bool IsRewardedAdAvailable(string place = null)
        {
            return true;
        }

        // The callback gets the ad place and whether the video was watched to the end.
        public void StartRewardedAd(Action<string, bool> onFinished)
        {
            Debug.Log("Ads: rewarded video viewed");
            onFinished?.Invoke(RewardedPlace, true);
        }

        public void TrackPurchase(string productId, float price, string currency, AnalyticsNetwork network)
        {
            Debug.Log("Ads: purchase tracked (" + network + "): " + productId + " " + price + " " + currency);
        }
    }
}
