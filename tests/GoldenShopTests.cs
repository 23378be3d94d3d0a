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
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    void Remote(string json)
    {
        GameScene.RemoteValues(folder, json);
    }

    static void Press(string method, params string[] args)
    {
        PlayerActions.Press("GoldenShopControl", method, args);
        Engine.Frames(2);
    }

    static ItemState KnifeState(int index)
    {
        return ((ShopItems)PlayerActions.Show("ShopManager.shopData"))[index].state;
    }

    [Fact]
    public void AVideoGives100CoinsAnd200After12HoursThenTheCooldownShows()
    {
        Remote("{\"RewardedVideoPortion\": 2, \"RewardedVideoPauseMinutes\": 60}");
        GameManager gameManager = ToMenu(folder);
        gameManager.playerData.lastShopGetCoins = DateTime.Now;
        PlayerActions.Press("GuiManager", "ButtonGoldenShop");
        Assert.True(GameScene.Shown("GuiManager.goldenShop.gameObject"));
        Assert.Equal("100", PlayerActions.Show("GoldenShopControl.coinsRewardText.text"));
        int coins = gameManager.playerData.coins;

        Press("GetCoinsButtonReward");
        Assert.Equal(coins + 100, gameManager.playerData.coins);
        Assert.True(GameScene.Shown("GoldenShopControl.popupEarnedGold"));
        Press("ButtonEarnedGoldOk");

        gameManager.playerData.lastShopGetCoins = DateTime.Now.AddHours(-13);
        Press("GetCoinsButtonReward");
        Assert.Equal(coins + 300, gameManager.playerData.coins);

        Press("GetCoinsButtonReward");
        Assert.Equal(coins + 300, gameManager.playerData.coins);
        Assert.True(GameScene.Shown("GuiManager.popUpWatchingVideoCD"));
    }

    [Fact]
    public void ACoinPackAddsItsCoinsOnlyWhenPaidAndKeepsThem()
    {
        GameManager gameManager = ToMenu(folder);
        PlayerActions.Press("GuiManager", "ButtonGoldenShop");
        int coins = gameManager.playerData.coins;

        Press("ButtonGetCoinsPack", "2");
        Assert.Equal(coins, gameManager.playerData.coins);
        Assert.False(GameScene.Shown("GoldenShopControl.popupBuyGold"));

        StandInStore.MarkPaid("com.velsazo.flippyknife.coinspack2");
        Press("ButtonGetCoinsPack", "2");
        Assert.Equal(coins + 5000, gameManager.playerData.coins);
        Assert.True(GameScene.Shown("GoldenShopControl.popupBuyGold"));

        GameScene.Start(folder);
        Assert.Equal(coins + 5000, GameScene.Get<GameManager>().playerData.coins);
    }

    [Fact]
    public void APaidWeaponPackOpensItsKnivesAndShowsAsOwned()
    {
        GameManager gameManager = ToMenu(folder);
        PlayerActions.Press("GuiManager", "ButtonGoldenShop");
        Assert.Equal("0.99 USD", PlayerActions.Show("GoldenShopControl.pack1.text"));
        Assert.True(GameScene.Shown("GoldenShopControl.weaponsPack1Button"));

        Press("ButtonGetWeaponsPack", "1");
        Assert.Equal(ItemState.Closed, KnifeState(12));
        StandInStore.MarkPaid("com.velsazo.flippyknife.weaponspack1");
        Press("ButtonGetWeaponsPack", "1");
        Assert.True(gameManager.playerData.weaponsPack1);
        Assert.False(GameScene.Shown("GoldenShopControl.weaponsPack1Button"));
        Assert.True(GameScene.Shown("GoldenShopControl.weaponsPack1Okay"));
        Assert.True(GameScene.Shown("GoldenShopControl.popupComplete"));

        GameScene.Start(folder);
        Assert.True(GameScene.Get<GameManager>().playerData.weaponsPack1);
        foreach (int knife in new[] { 5, 12, 1, 4, 24, 8 }) Assert.Equal(ItemState.Open, KnifeState(knife));
    }

    [Fact]
    public void TheShopNeedsTheInternetAndShowsTheOfferwallWhenRemoteSaysSo()
    {
        Remote("{\"NeedShowOfferwall\": true}");
        ToMenu(folder);
        Application.internetReachability = NetworkReachability.NotReachable;
        PlayerActions.Press("GuiManager", "ButtonGoldenShop");
        Assert.False(GameScene.Shown("GuiManager.goldenShop.gameObject"));
        Assert.True(GameScene.Shown("GuiManager.popUpNoConnection.gameObject"));

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        PlayerActions.Press("GuiManager", "ButtonGoldenShop");
        Assert.True(GameScene.Shown("GuiManager.goldenShop.gameObject"));
        Assert.True(GameScene.Shown("GoldenShopControl.buttonGetCoinsOfferwallGo"));
        Assert.False(GameScene.Shown("GoldenShopControl.buttonGetCoinsRewardGo"));
    }
}
