// Stand-in for the ad network SDK that the game's AdsManager shows ads through: plain. It loads at
// once (a rewarded video only while the device is online), shows at once and reports each ad as
// watched to its end (a rewarded video closed early only when a test sets VideoSkipped); it records
// what it showed.
using System;
using System.Collections.Generic;

public static class AdNetwork
{
    public static bool Initialized { get; private set; }
    public static bool BannerShown { get; private set; }
    public static bool InterstitialLoaded { get; private set; }

    /// <summary>What was shown, in order: "interstitial:placement", "rewarded:placement", "offerwall".</summary>
    public static readonly List<string> Shown = new List<string>();

    /// <summary>Coins the offerwall credits on its next showing (offers the player did); set by the host or a test.</summary>
    public static int OfferwallCoins { get; set; }

    /// <summary>Rewarded videos close before their end; set only by a test's own call.</summary>
    public static bool VideoSkipped { get; set; }

    /// <summary>A video loads only while the device is online.</summary>
    public static bool RewardedVideoLoaded { get { return Initialized && UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable; } }
    public static bool OfferwallAvailable { get { return Initialized; } }

    public static void Initialize(Action onInitialized)
    {
        Initialized = true;
        onInitialized();
    }

    public static void LoadInterstitial() { InterstitialLoaded = Initialized; }

    public static void ShowInterstitial(string placement, Action onClosed)
    {
        Shown.Add("interstitial:" + placement);
        InterstitialLoaded = false;
        onClosed();
    }

    public static void ShowRewardedVideo(string placement, Action<bool> onClosed)
    {
        // With no video loaded nothing shows, and it is reported as not watched.
        if (RewardedVideoLoaded) Shown.Add("rewarded:" + placement);
        onClosed(RewardedVideoLoaded && !VideoSkipped);
    }

    public static void ShowOfferwall(Action<int> onCredited)
    {
        Shown.Add("offerwall");
        int coins = OfferwallCoins;
        OfferwallCoins = 0;
        onCredited(coins);
    }

    public static void ShowBanner() { BannerShown = true; }

    public static void HideBanner() { BannerShown = false; }

    /// <summary>Forgets every state, for a new run.</summary>
    public static void Reset()
    {
        Initialized = BannerShown = InterstitialLoaded = VideoSkipped = false;
        OfferwallCoins = 0;
        Shown.Clear();
    }
}
