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
        FirebaseRemoteConfig.OverrideFile = null;
        FirebaseRemoteConfig.FetchAsync(System.TimeSpan.Zero);
        FirebaseRemoteConfig.ActivateFetched();
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    GameManager StartPlaying(string remoteValues)
    {
        if (remoteValues != null)
        {
            GameScene.RemoteValues(folder, remoteValues);
        }
        GameScene.Consented(folder);
        PlayerActions.Press("SubscriptionControl", "ButtonSubscriptionWindowClose");
        Engine.Frames(5);
        return GameScene.Get<GameManager>();
    }

    static void SwitchModes(int count)
    {
        // Next from Meditation or Endless, back from Trees: Endless and Trees in turn.
        for (int i = 0; i < count; i++)
        {
            bool trees = GameScene.Get<GameManager>().GetGeneratorMode() == GameMode.Trees;
            PlayerActions.Press("GuiManager", "ButtonSwitchMode", trees ? "False" : "True");
            Engine.Frame();
        }
    }

    static void LoseOnce()
    {
        Collider ground = new Collider();
        EventManager.GameOver(ref ground);
        Engine.Frame();
    }

    static void BuyNoAds()
    {
        StandInStore.MarkPaid("com.velsazo.flippyknife.noads");
        PlayerActions.Press("GoldenShopControl", "ButtonNoAds");
        Engine.Frames(5);
        Assert.True(GameScene.Get<GameManager>().IsNoAdsPurchased());
    }

    static int Interstitials()
    {
        return AdNetwork.Shown.Count(s => s.StartsWith("interstitial:"));
    }

    [Fact]
    public void CoinsVideoPaysOnlyWhenWatchedToItsEndAndTheQuotaStopsFurtherOnes()
    {
        GameManager gameManager = StartPlaying("{\"RewardedVideoPortion\": 2, \"RewardedVideoPauseMinutes\": 30}");
        int coins = gameManager.playerData.coins;

        AdNetwork.VideoSkipped = true;
        PlayerActions.Press("GoldenShopControl", "GetCoinsButtonReward");
        Assert.Equal(coins, gameManager.playerData.coins);

        AdNetwork.VideoSkipped = false;
        PlayerActions.Press("GoldenShopControl", "GetCoinsButtonReward");
        Assert.Equal(coins + 200, gameManager.playerData.coins);
        Assert.Equal(new[] { "rewarded:CoinsVideo", "rewarded:CoinsVideo" }, AdNetwork.Shown);

        PlayerActions.Press("GoldenShopControl", "GetCoinsButtonReward");
        Assert.Equal(coins + 200, gameManager.playerData.coins);
        Assert.Equal(2, AdNetwork.Shown.Count);
        Assert.True(GameScene.Shown("GuiManager.popUpWatchingVideoCD.gameObject"));
    }

    [Fact]
    public void AfterTheNextModesHintEndsModeSwitchesShowAnInterstitialEveryAdsCDUntilNoAdsIsBought()
    {
        GameManager gameManager = StartPlaying(null);
        // A new install past the tutorial's last step: the next-modes hint is on.
        gameManager.playerData.newModsTutor = false;
        gameManager.playerData.swipeTutor = false;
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
        gameManager.RestoreSetTutorComplete();
        SwitchModes(1);
        LoseOnce();
        LoseOnce();
        Assert.Equal(0, Interstitials());
        LoseOnce();
        Assert.Equal(new[] { "interstitial:GameOverVideo" }, AdNetwork.Shown);
        LoseOnce();
        LoseOnce();
        Assert.Equal(2, Interstitials());

        BuyNoAds();
        for (int i = 0; i < 4; i++) LoseOnce();
        Assert.Equal(2, Interstitials());
    }
}
