/*
 * Forwards EasyMobile ad events to this controller's own events and chooses a network when showing
 * an ad. While enabled, it subscribes to the Advertising rewarded-completed, rewarded-skipped and
 * interstitial-completed events and re-raises each with the same network and placement. The show
 * methods try Unity Ads first, then AdMob, both at the default placement. When neither has an ad
 * ready, they raise the matching event themselves, a skip for a rewarded ad and a completion for
 * an interstitial, so listeners still get an outcome.
 */
using System;
using DG.Tweening;
using EasyMobile;
using UnityEngine;
using UnityEngine.Purchasing;

public class AdsController : CnCController
{
    public event Action<InterstitialAdNetwork, AdPlacement> InterstitialAdCompleted;
    public event Action<RewardedAdNetwork, AdPlacement> RewardedAdSkipped;
    public event Action<RewardedAdNetwork, AdPlacement> RewardedAdCompleted;

    /// <summary>
    /// Paired with OnDisable, so a disabled controller forwards nothing and re-enabling does not
    /// add duplicate handlers.
    /// </summary>
    private void OnEnable()
    {
        Advertising.RewardedAdCompleted += OnRewardedAdCompleted;
        Advertising.RewardedAdSkipped += OnRewardedAdSkipped;
        Advertising.InterstitialAdCompleted += OnInterstitialAdCompleted;
    }

    private void OnDisable()
    {
        Advertising.RewardedAdCompleted -= OnRewardedAdCompleted;
        Advertising.RewardedAdSkipped -= OnRewardedAdSkipped;
        Advertising.InterstitialAdCompleted -= OnInterstitialAdCompleted;
    }

    /// <summary>
    /// The null check skips raising when nothing is subscribed.
    /// </summary>
    public void OnRewardedAdCompleted(RewardedAdNetwork adNetwork, AdPlacement adPlacement)
    {
        if (RewardedAdCompleted != null)
        {
            RewardedAdCompleted(adNetwork, adPlacement);
        }
    }

    public void OnRewardedAdSkipped(RewardedAdNetwork adNetwork, AdPlacement adPlacement)
    {
        if(RewardedAdSkipped != null)
        {
            RewardedAdSkipped(adNetwork,adPlacement);
        }
    }

    public void OnInterstitialAdCompleted(InterstitialAdNetwork adNetwork, AdPlacement adPlacement)
    {
        if (InterstitialAdCompleted != null)
        {
            InterstitialAdCompleted(adNetwork, adPlacement);
        }
    }

    /// <summary>
    /// True when either network that ShowRewardedAd tries has an ad ready.
    /// </summary>
    public bool IsRewardedAdReady()
    {
        return Advertising.IsRewardedAdReady(RewardedAdNetwork.UnityAds, AdPlacement.Default) ||
               Advertising.IsRewardedAdReady(RewardedAdNetwork.AdMob, AdPlacement.Default);
    }

    public bool IsInterstitalAdReady()
    {
        return Advertising.IsInterstitialAdReady(InterstitialAdNetwork.UnityAds, AdPlacement.Default) ||
               Advertising.IsInterstitialAdReady(InterstitialAdNetwork.AdMob, AdPlacement.Default);
    }

    public void ShowRewardedAd()
    {
        if (Advertising.IsRewardedAdReady(RewardedAdNetwork.UnityAds, AdPlacement.Default))
        {
            Advertising.ShowRewardedAd(RewardedAdNetwork.UnityAds, AdPlacement.Default);
        }
        else if (Advertising.IsRewardedAdReady(RewardedAdNetwork.AdMob, AdPlacement.Default))
        {
            Advertising.ShowRewardedAd(RewardedAdNetwork.AdMob, AdPlacement.Default);
        }
        else
        {
            // No ad could be shown, so listeners receive a skip attributed to Unity Ads.
            OnRewardedAdSkipped(RewardedAdNetwork.UnityAds, AdPlacement.Default);
        }
    }

    public void ShowInterstitalAd()
    {
        if (Advertising.IsInterstitialAdReady(InterstitialAdNetwork.UnityAds, AdPlacement.Default))
        {
            Advertising.ShowInterstitialAd(InterstitialAdNetwork.UnityAds, AdPlacement.Default);
        }
        else if (Advertising.IsInterstitialAdReady(InterstitialAdNetwork.AdMob, AdPlacement.Default))
        {
            Advertising.ShowInterstitialAd(InterstitialAdNetwork.AdMob, AdPlacement.Default);
        }
        else
        {
            // Reports a completed Unity Ads interstitial so listeners carry on as if one had
            // closed.
            OnInterstitialAdCompleted(InterstitialAdNetwork.UnityAds, AdPlacement.Default);
        }
    }
}
