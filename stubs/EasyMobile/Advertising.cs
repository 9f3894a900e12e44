// Stand-in for EasyMobile's Advertising module (ads plugin): no ad network here; every ad is ready,
// a shown ad is logged and reported watched to the end at once (the completed event), so the reward path runs.
using System;
using UnityEngine;

namespace EasyMobile
{
    public enum RewardedAdNetwork { AdMob, UnityAds }
    public enum InterstitialAdNetwork { AdMob, UnityAds }

    public sealed class AdPlacement
    {
        public static readonly AdPlacement Default = new AdPlacement("Default");

        public string Name { get; private set; }

        AdPlacement(string p_name) { Name = p_name; }

        public override string ToString() { return Name; }
    }

    public static class Advertising
    {
        public static event Action<RewardedAdNetwork, AdPlacement> RewardedAdCompleted;
        public static event Action<RewardedAdNetwork, AdPlacement> RewardedAdSkipped;
        public static event Action<InterstitialAdNetwork, AdPlacement> InterstitialAdCompleted;

        static Advertising()
        {
            EngineLoop.OnReset += () =>
            {
                RewardedAdCompleted = null;
                RewardedAdSkipped = null;
                InterstitialAdCompleted = null;
            };
        }

        public static void GrantDataPrivacyConsent()
        {
            Debug.Log("[Advertising] data privacy consent granted");
        }

        public static bool IsRewardedAdReady(RewardedAdNetwork p_network, AdPlacement p_placement)
        {
            return true;
        }

        public static bool IsInterstitialAdReady(InterstitialAdNetwork p_network, AdPlacement p_placement)
        {
            return true;
        }

        public static void ShowRewardedAd(RewardedAdNetwork p_network, AdPlacement p_placement)
        {
            Debug.Log("[Ads] rewarded ad shown: " + p_network + "/" + p_placement + ", watched to the end");
            if (RewardedAdCompleted != null) RewardedAdCompleted(p_network, p_placement);
        }

        public static void ShowInterstitialAd(InterstitialAdNetwork p_network, AdPlacement p_placement)
        {
            Debug.Log("[Ads] interstitial ad shown: " + p_network + "/" + p_placement);
            if (InterstitialAdCompleted != null) InterstitialAdCompleted(p_network, p_placement);
        }
    }
}
