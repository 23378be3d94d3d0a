using System;
using System.IO;
using System.Linq;
using com.adjust.sdk;
using Facebook.Unity;
using Firebase.Analytics;
using Scripts.Utilities;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class AnalyticsTests : IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public AnalyticsTests()
    {
        FirebaseAnalytics.Logged.Clear();
        Adjust.Tracked.Clear();
        FB.Purchases.Clear();
    }

    public void Dispose()
    {
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    GameManager StartPlaying()
    {
        GameScene.Consented(folder);
        PlayerActions.Press("SubscriptionControl", "ButtonSubscriptionWindowClose");
        Engine.Frames(5);
        return GameScene.Get<GameManager>();
    }

    static object Parameter(string eventName, string parameter)
    {
        return FirebaseAnalytics.Logged.Single(e => e.Name == eventName).Parameters.Single(p => p.Name == parameter).Value;
    }

    static int Tracked(string token)
    {
        return Adjust.Tracked.Count(e => e.EventToken == token);
    }

    [Fact]
    public void AThrowAndAStickInArcadeRecordTheArcadeEventsWithThePlayersState()
    {
        GameManager gameManager = StartPlaying();
        PlayerActions.Press("GuiManager", "ButtonSwitchMode", "True");
        Engine.Frame();
        FirebaseAnalytics.Logged.Clear();

        // What the knife raises: the swipe, then a stick on the platform it stands on.
        float up = 90;
        EventManager.KnifeSwiped(ref up);
        EventManager.KnifeThrusted(new Vector3(0, 10, 0), false);
        Engine.Frame();

        Assert.Equal(new[] { "ArcadeModeThrowKnife", "ArcadeModeThrowKnifeStickedSuccesfull" }, FirebaseAnalytics.Logged.Select(e => e.Name));
        Assert.Equal((long)gameManager.playerData.coins, Parameter("ArcadeModeThrowKnifeStickedSuccesfull", "GoldAmount"));
        Assert.Equal("false", Parameter("ArcadeModeThrowKnifeStickedSuccesfull", "NoAdsStatus"));
        Assert.Equal(1L, Parameter("ArcadeModeThrowKnifeStickedSuccesfull", "AllThrowKnife"));
        Assert.Equal(1L, Parameter("ArcadeModeThrowKnifeStickedSuccesfull", "AllThrowKnifeStickedSuccesfull"));
        Assert.Equal(0L, Parameter("ArcadeModeThrowKnife", "AllThrowKnifeStickedSuccesfull"));
    }

    [Fact]
    public void APaidPurchaseRecordsItsRevenueOnceAndTheFirstPurchaseOnlyOnce()
    {
        StartPlaying();
        PlayerActions.Press("GoldenShopControl", "ButtonGetCoinsPack", "1");
        Engine.Frames(3);
        Assert.Empty(Adjust.Tracked);
        Assert.Empty(FB.Purchases);

        StandInStore.MarkPaid("com.velsazo.flippyknife.coinspack1");
        PlayerActions.Press("GoldenShopControl", "ButtonGetCoinsPack", "1");
        Engine.Frames(3);
        AdjustEvent revenue = Adjust.Tracked.Single(e => e.EventToken == "s3oq4y");
        Assert.False(string.IsNullOrEmpty(revenue.TransactionId));
        Assert.Equal(revenue.CallbackParameters["ProductID"], FB.Purchases.Single().Parameters["product_id"]);
        Assert.Equal(1, Tracked("6z49gm"));
        Assert.Equal(1, Tracked("a7hqed"));

        StandInStore.MarkPaid("com.velsazo.flippyknife.coinspack2");
        PlayerActions.Press("GoldenShopControl", "ButtonGetCoinsPack", "2");
        Engine.Frames(3);
        Assert.Equal(2, Tracked("s3oq4y"));
        Assert.Equal(2, FB.Purchases.Count);
        Assert.Equal(1, Tracked("6z49gm"));
    }

    [Fact]
    public void TheComplexityEventNamesTheBandOfThePlayedModesAverageRatio()
    {
        GameManager gameManager = StartPlaying();
        // Arcade 30:70 and Climb 40:60 played, the other modes not (0:100): (0.43 + 0.67) / 2.
        gameManager.playerComplexity.arcadeComplexitySticks = 30;
        gameManager.playerComplexity.arcadeComplexityNotSticks = 70;
        gameManager.playerComplexity.climbComplexitySticks = 40;
        gameManager.playerComplexity.climbComplexityNotSticks = 60;
        Engine.Frames(3, 1f);
        Assert.Equal("SkillCheckMedium", FirebaseAnalytics.Logged.Single(e => e.Name.StartsWith("SkillCheck")).Name);
        Assert.Equal(5, FirebaseAnalytics.Logged.Single(e => e.Name.StartsWith("SkillCheck")).Parameters.Length);

        FirebaseAnalytics.Logged.Clear();
        gameManager.playerComplexity.climbComplexitySticks = 0;
        gameManager.playerComplexity.climbComplexityNotSticks = 100;
        gameManager.playerComplexity.arcadeComplexitySticks = 20;
        gameManager.playerComplexity.arcadeComplexityNotSticks = 80;
        Singleton<FirebaseAnalyticsControl>.Instance.ComplexityEvent();
        gameManager.playerComplexity.arcadeComplexitySticks = 80;
        gameManager.playerComplexity.arcadeComplexityNotSticks = 20;
        Singleton<FirebaseAnalyticsControl>.Instance.ComplexityEvent();
        gameManager.playerComplexity.arcadeComplexitySticks = 0;
        gameManager.playerComplexity.arcadeComplexityNotSticks = 100;
        Singleton<FirebaseAnalyticsControl>.Instance.ComplexityEvent();
        Assert.Equal(new[] { "SkillCheckLow", "SkillCheckHigh" }, FirebaseAnalytics.Logged.Select(e => e.Name));
    }
}
