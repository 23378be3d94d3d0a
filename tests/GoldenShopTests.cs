/*
 * Covers the golden shop, reached as a player reaches it through the knife shop's get-coins
 * button. The tests check the rewarded-video coin grant and its cooldown, paid coin and weapon
 * packs, the offline case and the offerwall. Remote config is written per test through
 * GameScene.RemoteValues. A purchase succeeds only for a product first passed to
 * StandInStore.MarkPaid. Dispose restores the remote override, the video handler and reachability,
 * because all three are static.
 */
using System;
using System.IO;
using Firebase.RemoteConfig;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static GameScene;

public class GoldenShopTests : IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        FirebaseRemoteConfig.OverrideFile = null;
        AndroidJavaObject.Handlers.Remove("hasVideoAds");
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    void Remote(string json)
    {
        GameScene.RemoteValues(folder, json);
    }

    /// <summary>A tap on a control of the golden shop or its pop-ups, then two frames.</summary>
    static void Press(string control)
    {
        PlayerActions.Press(control);
        Engine.Frames(2);
    }

    static ItemState KnifeState(int index)
    {
        // Knife states are read through ShopManager's shopData, the same list the shop screen
        // uses.
        return ((ShopItems)PlayerActions.Show("ShopManager.shopData"))[index].state;
    }

    /// <summary>The golden shop as a player reaches it: the knife shop, a coin knife dearer than the coins held, then its
    /// get-coins button (the menu's and bottom bar's shop buttons are hidden by the game).</summary>
    public static void OpenGoldenShop()
    {
        // The knife shop is opened only if it is not already showing, so the helper can be called
        // twice in one test.
        if (!GameScene.Shown("GuiManager.weapons.gameObject")) { PlayerActions.Press("ButtonCollect"); Engine.Frame(); }
        ShopItems shop = (ShopItems)PlayerActions.Show("ShopManager.shopData");
        for (int i = 0; i < shop.Length; i++)
        {
            ShopItem knife = shop[i];
            // Only closed knives sold for coins and not on sale can prompt for more coins; the
            // loop stops at the first tap that reveals the get-coins button.
            if (knife.state != ItemState.Closed || knife.priceType != PriceType.Coins || knife.isNowSale) continue;
            // The pointer-up targets the knife's toggle by its parent's name and its own name.
            PlayerActions.Pointer(knife.toggle.transform.parent.name + "/" + knife.toggle.name, "up", new Vector2(0f, 0f));
            Engine.Frame();
            if (GameScene.Shown("ShopManager.getCoinsButton.gameObject")) break;
        }
        Assert.True(PlayerActions.Press("Weapons/GetCoinsButton"));
        Engine.Frame();
    }

    [Fact]
    public void AVideoGives100CoinsAnd200After12HoursThenTheCooldownShows()
    {
        Remote("{\"RewardedVideoPortion\": 2, \"RewardedVideoPauseMinutes\": 60}");
        AndroidJavaObject.Handlers["hasVideoAds"] = a => AdNetwork.RewardedVideoLoaded;
        GameManager gameManager = ToMenu(folder);
        // With the last video grant just now, the first reward is 100 coins.
        gameManager.playerData.lastShopGetCoins = DateTime.Now;
        OpenGoldenShop();
        Assert.True(GameScene.Shown("GuiManager.goldenShop.gameObject"));
        Assert.Equal("100", PlayerActions.Show("GoldenShopControl.coinsRewardText.text"));
        int coins = gameManager.playerData.coins;

        Press("GoldenShop/GetCoinsReward");
        Assert.Equal(coins + 100, gameManager.playerData.coins);
        Assert.True(GameScene.Shown("GoldenShopControl.popupEarnedGold"));
        Press("popupEarnedGold/Ok");

        // Thirteen hours after the last grant the next video pays 200, bringing the total gain to
        // 300.
        gameManager.playerData.lastShopGetCoins = DateTime.Now.AddHours(-13);
        Press("GoldenShop/GetCoinsReward");
        Assert.Equal(coins + 300, gameManager.playerData.coins);

        Press("GoldenShop/GetCoinsReward");
        Assert.Equal(coins + 300, gameManager.playerData.coins);
        // A third video at once pays nothing and shows the cooldown pop-up instead.
        Assert.True(GameScene.Shown("GuiManager.popUpWatchingVideoCD"));
    }

    [Fact]
    public void ACoinPackAddsItsCoinsOnlyWhenPaidAndKeepsThem()
    {
        GameManager gameManager = ToMenu(folder);
        OpenGoldenShop();
        int coins = gameManager.playerData.coins;

        Press("GoldenShop/CoinsPack1");
        // An unpaid purchase adds no coins and shows no confirmation.
        Assert.Equal(coins, gameManager.playerData.coins);
        Assert.False(GameScene.Shown("GoldenShopControl.popupBuyGold"));

        StandInStore.MarkPaid("com.velsazo.flippyknife.coinspack1");
        Press("GoldenShop/CoinsPack1");
        Assert.Equal(coins + 25000, gameManager.playerData.coins);
        Assert.True(GameScene.Shown("GoldenShopControl.popupBuyGold"));
        Press("popupBuyGold/Ok");

        GameScene.Start(folder);
        // The 25000 coins survive a reload, so the purchase is saved.
        Assert.Equal(coins + 25000, GameScene.Get<GameManager>().playerData.coins);
    }

    [Fact]
    public void APaidWeaponPackOpensItsKnivesAndShowsAsOwned()
    {
        GameManager gameManager = ToMenu(folder);
        OpenGoldenShop();
        Assert.Equal("0.99 USD", PlayerActions.Show("GoldenShopControl.pack1.text"));
        Assert.True(GameScene.Shown("GoldenShopControl.weaponsPack1Button"));

        Press("GoldenShop/WeaponsPack1");
        // Knife 12 stays closed while the pack is unpaid.
        Assert.Equal(ItemState.Closed, KnifeState(12));
        StandInStore.MarkPaid("com.velsazo.flippyknife.weaponspack1");
        Press("GoldenShop/WeaponsPack1");
        Assert.True(gameManager.playerData.weaponsPack1);
        // Once bought, the pack's buy button gives way to the owned mark.
        Assert.False(GameScene.Shown("GoldenShopControl.weaponsPack1Button"));
        Assert.True(GameScene.Shown("GoldenShopControl.weaponsPack1Okay"));
        Assert.True(GameScene.Shown("GoldenShopControl.popupComplete"));

        GameScene.Start(folder);
        Assert.True(GameScene.Get<GameManager>().playerData.weaponsPack1);
        // After a reload each knife of the pack is open.
        foreach (int knife in new[] { 5, 12, 1, 4, 24, 8 }) Assert.Equal(ItemState.Open, KnifeState(knife));
    }

    [Fact]
    public void TheShopNeedsTheInternetAndShowsTheOfferwallWhenRemoteSaysSo()
    {
        Remote("{\"NeedShowOfferwall\": true}");
        ToMenu(folder);
        Application.internetReachability = NetworkReachability.NotReachable;
        OpenGoldenShop();
        // Offline, the shop does not open and the no-connection pop-up shows instead.
        Assert.False(GameScene.Shown("GuiManager.goldenShop.gameObject"));
        Assert.True(GameScene.Shown("GuiManager.popUpNoConnection.gameObject"));

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        OpenGoldenShop();
        Assert.True(GameScene.Shown("GuiManager.goldenShop.gameObject"));
        // With NeedShowOfferwall set, the offerwall button replaces the video reward button.
        Assert.True(GameScene.Shown("GoldenShopControl.buttonGetCoinsOfferwallGo"));
        Assert.False(GameScene.Shown("GoldenShopControl.buttonGetCoinsRewardGo"));
    }
}
