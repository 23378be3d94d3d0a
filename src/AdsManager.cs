using System;
using UnityEngine;

/// <summary>
/// Shows the ad network's banner, interstitials, rewarded videos and offerwall, and tells
/// GameManager when a rewarded video or the offerwall is ready.
/// </summary>
public class AdsManager : MonoBehaviour
{
    private GameManager gameManager;
    private GoldenShopControl goldenShopControl;
    private bool inited = false;
    private bool bannerEnabled = false;

    public bool Inited
    {
        get { return inited; }
    }

    private void Start()
    {
        gameManager = ServiceProvider.GameManager;
        goldenShopControl = ServiceProvider.GoldenShopControl;
    }

    public void ActivateADS()
    {
        if (inited)
        {
            return;
        }
        AdNetwork.Initialize(OnInitialized);
    }

    private void OnInitialized()
    {
        inited = true;
        CacheInterstitial();
        gameManager.RewardedVideoLoaded(AdNetwork.RewardedVideoLoaded);
        if (AdNetwork.OfferwallAvailable)
        {
            gameManager.OfferwallAvailable();
        }
    }

    public void EnableBanner()
    {
        if (gameManager.IsNoAdsPurchased())
        {
            return;
        }
        bannerEnabled = true;
        AdNetwork.ShowBanner();
    }

    public void OffBanner()
    {
        bannerEnabled = false;
        AdNetwork.HideBanner();
    }

    /// <summary>
    /// Hides the banner under a full-screen window (false) and brings it back after (true).
    /// </summary>
    public void SwapBanners(bool show)
    {
        if (show && bannerEnabled && !gameManager.IsNoAdsPurchased())
        {
            AdNetwork.ShowBanner();
        }
        else if (!show)
        {
            AdNetwork.HideBanner();
        }
    }

    public void CacheInterstitial()
    {
        if (inited)
        {
            AdNetwork.LoadInterstitial();
        }
    }

    public bool IsInterstitialLoaded()
    {
        return inited && AdNetwork.InterstitialLoaded;
    }

    public void ShowInterstitial(string placement)
    {
        AdNetwork.ShowInterstitial(placement, CacheInterstitial);
    }

    /// <summary>
    /// The callback runs once, and only when the video was watched to its end.
    /// </summary>
    public void ShowRewardVideo(Action callback, string placement)
    {
        AdNetwork.ShowRewardedVideo(placement, completed =>
        {
            if (completed && callback != null)
            {
                callback();
            }
            gameManager.RewardedVideoClosed();
            gameManager.RewardedVideoLoaded(AdNetwork.RewardedVideoLoaded);
        });
    }

    public bool IsOfferwallAvailable()
    {
        return inited && AdNetwork.OfferwallAvailable;
    }

    public void ShowOfferwall()
    {
        AdNetwork.ShowOfferwall(goldenShopControl.GetOfferwallRewards);
    }
}
