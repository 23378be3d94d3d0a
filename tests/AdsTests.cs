using System.IO;
using System.Linq;
using Firebase.RemoteConfig;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class AdsTests : System.IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        AndroidJavaObject.Handlers.Remove("hasVideoAds");
        AndroidJavaObject.Handlers.Remove("showInters");
        FirebaseRemoteConfig.OverrideFile = null;
        FirebaseRemoteConfig.FetchAsync(System.TimeSpan.Zero);
        FirebaseRemoteConfig.ActivateFetched();
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>A first run to play: the premium offer closed, the tutorial played to its end.</summary>
    GameManager StartPlaying(string remoteValues)
    {
        if (remoteValues != null)
        {
            GameScene.RemoteValues(folder, remoteValues);
        }
        GameScene.Play(folder);
        Engine.Frames(5);
        return GameScene.Get<GameManager>();
    }

    static void SwitchModes(int count)
    {
        // Next from Meditation or Endless, back from Trees: Endless and Trees in turn.
        for (int i = 0; i < count; i++)
        {
            bool trees = GameScene.Get<GameManager>().GetGeneratorMode() == GameMode.Trees;
            PlayerActions.Press(trees ? "PrevMode" : "NextMode");
            Engine.Frame();
        }
    }

    /// <summary>A throw that leaves the platform the knife stands on and falls onto the game-over trigger; the game
    /// restarts half a second later.</summary>
    static void LoseOnce()
    {
        Transform knife = GameScene.Get<GameManager>().GetCurrentWeapons();
        Transform platform = PlayerActions.FindObject("Generator").GetComponentsInChildren<PlatformControl>()
            .Where(p => p.gameObject.activeInHierarchy).Select(p => p.transform)
            .OrderBy(t => (t.position - knife.position).sqrMagnitude).First();
        GameScene.Swipe();
        PlayerActions.Collide(knife.name + "/HeightTrigger", platform.parent.name + "/" + platform.name);
        GameScene.Collide(knife.name + "/Blade", "GameOverTrigger");
        GameScene.Wait(0.75f);
    }

    static void BuyNoAds()
    {
        StandInStore.MarkPaid("com.velsazo.flippyknife.noads");
        GoldenShopTests.OpenGoldenShop();
        PlayerActions.Press("GoldenShop/NoAds");
        Engine.Frames(5);
        PlayerActions.Press("GoldenShop/ButtonClose");
        PlayerActions.Press("Weapons/ButtonClose");
        Engine.Frames(5);
        Assert.True(GameScene.Get<GameManager>().IsNoAdsPurchased());
    }

    static int Interstitials()
    {
        return AdNetwork.Shown.Count(s => s.StartsWith("interstitial:"));
    }

    [Fact]
    public void CoinsVideoPaysOnlyWhenWatchedToItsEnd()
    {
        // The device's activity answers that a video is loaded, as the ad network says.
        AndroidJavaObject.Handlers["hasVideoAds"] = a => AdNetwork.RewardedVideoLoaded;
        GameManager gameManager = StartPlaying(null);
        GoldenShopTests.OpenGoldenShop();
        int coins = gameManager.playerData.coins;

        AdNetwork.VideoSkipped = true;
        PlayerActions.Press("GoldenShop/GetCoinsReward");
        Assert.Equal(coins, gameManager.playerData.coins);

        AdNetwork.VideoSkipped = false;
        PlayerActions.Press("GoldenShop/GetCoinsReward");
        Assert.Equal(coins + 200, gameManager.playerData.coins);
        Assert.Equal(new[] { "rewarded:CoinsVideo", "rewarded:CoinsVideo" }, AdNetwork.Shown);
    }

    [Fact]
    public void AfterTheNextModesHintEndsModeSwitchesShowAnInterstitialEveryAdsCDUntilNoAdsIsBought()
    {
        GameManager gameManager = StartPlaying(null);
        // A new install past the tutorial's last step: the next-modes hint is on.
        Assert.True(gameManager.playerData.gotoNextModsTutor);
        for (int i = 0; i < 10; i++)
        {
            SwitchModes(1);
            LoseOnce();
        }
        Assert.False(gameManager.playerData.gotoNextModsTutor);
        Assert.Equal(0, Interstitials());

        SwitchModes(4);
        Assert.Equal(0, Interstitials());
        SwitchModes(1);
        Assert.Equal(new[] { "interstitial:ChangeModsVideo" }, AdNetwork.Shown);
        SwitchModes(5);
        Assert.Equal(2, Interstitials());

        BuyNoAds();
        SwitchModes(5);
        Assert.Equal(2, Interstitials());
    }

    [Fact]
    public void GameOversShowAnInterstitialAtTheRemoteThresholdButNotWithNoAds()
    {
        GameManager gameManager = StartPlaying("{\"InterstitialGameOverData\": \"{\\\"androidFirstCall\\\":3,\\\"androidNextCall\\\":2}\"}");
        // The Android activity's own interstitial, asked for at each game over.
        int activityInterstitials = 0;
        AndroidJavaObject.Handlers["showInters"] = a => { activityInterstitials++; return null; };
        // A player past the next-modes hint (its ten game overs are played in the test above).
        gameManager.playerData.gotoNextModsTutor = false;
        SwitchModes(1);
        LoseOnce();
        LoseOnce();
        Assert.Equal(0, Interstitials());
        LoseOnce();
        Assert.Equal(new[] { "interstitial:GameOverVideo" }, AdNetwork.Shown);
        LoseOnce();
        LoseOnce();
        Assert.Equal(2, Interstitials());
        Assert.Equal(5, activityInterstitials);

        BuyNoAds();
        for (int i = 0; i < 4; i++) LoseOnce();
        Assert.Equal(2, Interstitials());
        Assert.Equal(5, activityInterstitials);
    }

    [Fact]
    public void AFetchThatLowersTheThresholdBelowTheCountShowsAtTheNextGameOver()
    {
        GameManager gameManager = StartPlaying("{\"InterstitialGameOverData\": \"{\\\"androidFirstCall\\\":5,\\\"androidNextCall\\\":5}\"}");
        gameManager.playerData.gotoNextModsTutor = false;
        SwitchModes(1);
        LoseOnce();
        LoseOnce();
        LoseOnce();
        Assert.Equal(0, Interstitials());

        // A slow fetch arrives now with a threshold of 2, below the 3 game overs counted.
        GameScene.RemoteValues(folder, "{\"InterstitialGameOverData\": \"{\\\"androidFirstCall\\\":2,\\\"androidNextCall\\\":2}\"}");
        FirebaseRemoteConfig.FetchAsync(System.TimeSpan.Zero);
        FirebaseRemoteConfig.ActivateFetched();
        EventManager.RemoteConfigFetched();
        LoseOnce();
        Assert.Equal(new[] { "interstitial:GameOverVideo" }, AdNetwork.Shown);
    }
}
