/*
 * Checks the premium weekly membership and the time-limited offer that comes from remote config,
 * both reached through the golden shop. A store purchase only succeeds after StandInStore.MarkPaid
 * for its product, so a test can press first unpaid and then paid. Offer writes remote values into
 * the save folder before the scene starts. Dispose resets FirebaseRemoteConfig.OverrideFile and
 * deletes the folder, so no remote values carry into the next test.
 */
using System;
using System.IO;
using System.Linq;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static GameScene;

public class PremiumTests : IDisposable
{
    const string PremiumWeek = "com.velsazo.flippyknife.premiumweek";

    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        FirebaseRemoteConfig.OverrideFile = null;
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>
    /// The three frames after a press let its effects reach the UI before the test asserts.
    /// </summary>
    static void Press(string control)
    {
        PlayerActions.Press(control);
        Engine.Frames(3);
    }

    static ItemState KnifeState(int index)
    {
        return ((ShopItems)PlayerActions.Show("ShopManager.shopData"))[index].state;
    }

    /// <summary>The app goes to the background: the game saves.</summary>
    static void LoseFocus()
    {
        PlayerActions.Background(true);
    }

    /// <summary>
    /// Goes through the membership pop-up with the week already marked paid, so the purchase
    /// succeeds.
    /// </summary>
    static void BuyWeekFromTheShop()
    {
        GoldenShopTests.OpenGoldenShop();
        Press("GoldenShop/JoinClub");
        StandInStore.MarkPaid(PremiumWeek);
        Press("subscriptionPopUpFull/WeekFree");
    }

    [Fact]
    public void APaidWeekTurnsPremiumOnOpensItsKnivesAndStopsAdsAnUnpaidOneChangesNothing()
    {
        GameManager gameManager = ToMenu(folder);
        // 480 frames give the banner time to show before it is checked.
        Engine.Frames(480);
        Assert.True(AdNetwork.BannerShown);
        // Clearing the log here limits the analytics check at the end to this purchase flow.
        FirebaseAnalytics.Logged.Clear();
        GoldenShopTests.OpenGoldenShop();
        Press("GoldenShop/JoinClub");
        Assert.True(GameScene.Shown("SubscriptionControl.subscriptionPopUpFull"));
        Assert.Equal("0.99 USD", PlayerActions.Show("SubscriptionControl.weekPriceTextPopUpFull.text"));

        Press("subscriptionPopUpFull/WeekFree");
        Assert.False(gameManager.PremiumActivated);
        Assert.Equal(ItemState.Closed, KnifeState(6));
        Press("subscriptionPopUpFull/Close");
        Assert.True(AdNetwork.BannerShown);

        StandInStore.MarkPaid(PremiumWeek);
        Press("subscriptionPopUpFull/WeekFree");
        Assert.True(gameManager.PremiumActivated);
        Assert.True(gameManager.IsNoAdsPurchased());
        Assert.False(AdNetwork.BannerShown);
        foreach (int knife in new[] { 6, 17, 22, 36, 93 }) Assert.Equal(ItemState.Open, KnifeState(knife));
        // Expected order: one Show when the pop-up opens, one Click for each WeekFree press
        // (unpaid, then paid), and one Purchase for the paid press only.
        Assert.Equal(new[] { "PremiumMembershipShopShow", "PremiumMembershipShopClick", "PremiumMembershipShopClick", "PremiumMembershipShopPurchase" },
            FirebaseAnalytics.Logged.Select(e => e.Name).Where(n => n.StartsWith("PremiumMembership")));
    }

    [Fact]
    public void PremiumDailyCoinsPayOnceADay()
    {
        GameManager gameManager = ToMenu(folder);
        int coins = gameManager.playerData.coins;
        BuyWeekFromTheShop();
        // The first daily reward pops up right after the purchase and pays 1000 coins on Ok.
        Assert.True(GameScene.Shown("SubscriptionControl.premiumDailyRewardPopUp"));
        Press("premiumDailyRewardPopUp/Ok");
        Assert.Equal(coins + 1000, gameManager.playerData.coins);
        // Four frames of 0.25 s let the pop-up finish closing.
        Engine.Frames(4, 0.25f);
        Assert.False(GameScene.Shown("SubscriptionControl.premiumDailyRewardPopUp"));
        // Saving here puts the reward time on disk, so after the restart today's reward counts as
        // paid.
        LoseFocus();

        GameScene.Start(folder);
        Engine.Frames(3);
        gameManager = GameScene.Get<GameManager>();
        Assert.True(gameManager.PremiumActivated);
        Assert.False(GameScene.Shown("SubscriptionControl.premiumDailyRewardPopUp"));
        Assert.Equal(coins + 1000, gameManager.playerData.coins);
        // Moving the last reward time 25 hours back means a day has passed; the save that follows
        // stores this.
        gameManager.playerDataU8.awardingSubscriptionTime = (JsonDateTime)DateTime.Now.AddHours(-25);
        LoseFocus();

        GameScene.Start(folder);
        Engine.Frames(3);
        Assert.True(GameScene.Shown("SubscriptionControl.premiumDailyRewardPopUp"));
        Press("premiumDailyRewardPopUp/Ok");
        Assert.Equal(coins + 2000, GameScene.Get<GameManager>().playerData.coins);
    }

    void Offer(int packIndex, int daysCount, DateTime startTime)
    {
        // The offer is built as JSON and then stored as a JSON string value under
        // LimitedTimeOfferData. For example: {"LimitedTimeOfferData":
        // "{\"packIndex\":15,\"daysCount\":3,...}"}. startTime uses the sortable "s" format.
        string data = "{\"packIndex\":" + packIndex + ",\"daysCount\":" + daysCount + ",\"startTime\":\"" + startTime.ToString("s") + "\"}";
        GameScene.RemoteValues(folder, "{\"LimitedTimeOfferData\": " + Newtonsoft.Json.JsonConvert.ToString(data) + "}");
    }

    [Fact]
    public void AnOfferInsideItsDaysShowsItsPackUntilThePackIsOwned()
    {
        // Started 30 hours ago with 3 days to run, the offer is in its second day; pack 15 is
        // bought below as the weaponspack15 product.
        Offer(15, 3, DateTime.Now.AddHours(-30));
        GameManager gameManager = ToMenu(folder);
        GoldenShopTests.OpenGoldenShop();
        Assert.True(GameScene.Shown("SpecialOfferManager.specialOfferGroupGo"));
        Assert.Equal("0.99 USD", PlayerActions.Show("SpecialOfferManager.priceText.text"));
        Assert.NotEqual("", PlayerActions.Show("SpecialOfferManager.timerText.text"));

        StandInStore.MarkPaid("com.velsazo.flippyknife.weaponspack15");
        Press("specialOfferGroupGo/Buy");
        Assert.True(gameManager.playerDataU5.weaponsPack15);
        Assert.False(GameScene.Shown("SpecialOfferManager.specialOfferGroupGo"));
    }

    [Fact]
    public void AnOfferPastItsDaysIsNotShown()
    {
        // Started 4 days ago with 3 days to run, the offer ended a day ago.
        Offer(1, 3, DateTime.Now.AddDays(-4));
        ToMenu(folder);
        GoldenShopTests.OpenGoldenShop();
        Assert.False(GameScene.Shown("SpecialOfferManager.specialOfferGroupGo"));
    }
}
