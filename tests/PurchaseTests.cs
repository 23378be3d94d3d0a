using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static GameScene;

public class PurchaseTests : IDisposable
{
    const string NoAds = "com.velsazo.flippyknife.noads";
    const string Coins1 = "com.velsazo.flippyknife.coinspack1";
    const string FantasyWeapon = "com.velsazo.flippyknife.finalweapon";

    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    static void Press(string method, params string[] args)
    {
        PlayerActions.Press("IAPManager", method, args);
        Engine.Frames(2);
    }

    static ItemState KnifeState(int index)
    {
        return ((ShopItems)PlayerActions.Show("ShopManager.shopData"))[index].state;
    }

    static string Receipt(string productId)
    {
        return ((IStoreController)PlayerActions.Show("IAPManager.controller")).products.all.First(p => p.definition.id == productId).receipt;
    }

    /// <summary>The store's product as a store callback hands it over, carrying the given receipt.</summary>
    static PurchaseEventArgs Delivery(string productId, string receipt)
    {
        Product product = ((IStoreController)PlayerActions.Show("IAPManager.controller")).products.all.First(p => p.definition.id == productId);
        typeof(Product).GetProperty("receipt").SetValue(product, receipt);
        return (PurchaseEventArgs)Activator.CreateInstance(typeof(PurchaseEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { product }, null);
    }

    [Fact]
    public void UnpaidPurchasesGrantNothingAndPaidOnesGrantOnceAndAreKept()
    {
        GameManager gameManager = ToMenu(folder);
        int coins = gameManager.playerData.coins;

        Press("PurchaseNoAds");
        Press("PurchaseCoins", "1");
        Press("PurchaseWeapon", "FantasyWeapon");
        Assert.False(gameManager.playerData.noAds);
        Assert.Equal(coins, gameManager.playerData.coins);
        Assert.Equal(ItemState.Closed, KnifeState(99));

        StandInStore.MarkPaid(NoAds);
        Press("PurchaseNoAds");
        StandInStore.MarkPaid(Coins1);
        Press("PurchaseCoins", "1");
        StandInStore.MarkPaid(FantasyWeapon);
        Press("PurchaseWeapon", "FantasyWeapon");
        Press("PurchaseCoins", "1");
        Assert.True(gameManager.playerData.noAds);
        Assert.Equal(coins + 25000, gameManager.playerData.coins);
        Assert.Equal(ItemState.Open, KnifeState(99));

        GameScene.Start(folder);
        gameManager = GameScene.Get<GameManager>();
        Assert.True(gameManager.playerData.noAds);
        Assert.Equal(coins + 25000, gameManager.playerData.coins);
    }

    [Fact]
    public void OnlyAReceiptTheStoreIssuedForTheProductGrantsIt()
    {
        GameManager gameManager = ToMenu(folder);
        int coins = gameManager.playerData.coins;
        IAPManager iap = GameScene.Get<IAPManager>();

        iap.ProcessPurchase(Delivery(NoAds, "{\"Store\":\"StandInStore\",\"TransactionID\":\"forged\",\"Payload\":\"" + NoAds + "\"}"));
        iap.ProcessPurchase(Delivery(Coins1, "not a receipt"));
        Assert.Throws<Exception>(() => iap.OnPurchaseFailed(Delivery(NoAds, "{}").purchasedProduct, PurchaseFailureReason.DuplicateTransaction));
        Assert.False(gameManager.playerData.noAds);
        Assert.Equal(coins, gameManager.playerData.coins);

        StandInStore.MarkPaid(Coins1);
        Press("PurchaseCoins", "1");
        iap.ProcessPurchase(Delivery(NoAds, Receipt(Coins1)));
        Assert.False(gameManager.playerData.noAds);

        // A duplicate whose receipt validates is granted again.
        StandInStore.MarkPaid(NoAds);
        Press("PurchaseNoAds");
        gameManager.playerData.noAds = false;
        Assert.Throws<Exception>(() => iap.OnPurchaseFailed(Delivery(NoAds, Receipt(NoAds)).purchasedProduct, PurchaseFailureReason.DuplicateTransaction));
        Assert.True(gameManager.playerData.noAds);
    }

    [Fact]
    public void RestoreBringsBackAPaidNonConsumable()
    {
        GameManager gameManager = ToMenu(folder);
        StandInStore.MarkPaid(NoAds);
        Press("PurchaseNoAds");
        StandInStore.MarkPaid(Coins1);
        Press("PurchaseCoins", "1");
        int coins = gameManager.playerData.coins;
        // The save loses the purchase, as after a reinstall.
        gameManager.playerData.noAds = false;
        gameManager.SavePlayerData();

        GameScene.Start(folder);
        gameManager = GameScene.Get<GameManager>();
        Assert.False(gameManager.playerData.noAds);
        PlayerActions.Press("GuiManager", "ButtonRestoreIAP");
        Engine.Frames(3);
        Assert.True(gameManager.playerData.noAds);
        Assert.Equal(coins, gameManager.playerData.coins);
        Assert.True(GameScene.Shown("GuiManager.popUpRestoreComplete.gameObject"));
    }
}
