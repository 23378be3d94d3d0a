/*
 * Checks in-app purchases. Unpaid presses grant nothing, paid ones grant their item, receipts are
 * checked against the product, and restore brings back a non-consumable. Most helpers press
 * through the real UI. Delivery instead builds store callbacks directly, so
 * IAPManager.ProcessPurchase and OnPurchaseFailed can be fed any receipt. Restarting the scene on
 * the same folder shows what the save kept.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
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

    static void Press(string control)
    {
        PlayerActions.Press(control);
        Engine.Frames(2);
    }

    /// <summary>A buy button of the golden shop (opened from the knife shop).</summary>
    static void Golden(string control)
    {
        // The golden shop is opened only if it is not already up, so repeated buys do not reopen
        // it.
        if (!GameScene.Shown("GuiManager.goldenShop.gameObject")) GoldenShopTests.OpenGoldenShop();
        Press("GoldenShop/" + control);
    }

    /// <summary>The knife shop's USD buy button with the knife (the FantasyWeapon) selected.</summary>
    static void BuyFantasyKnife()
    {
        // The knife shop is reached through ButtonCollect, and the golden shop must be closed
        // before that.
        if (GameScene.Shown("GuiManager.goldenShop.gameObject")) Press("GoldenShop/ButtonClose");
        if (!GameScene.Shown("GuiManager.weapons.gameObject")) Press("ButtonCollect");
        // Entry 99 is the knife under test. Releasing a pointer on its toggle, found by its
        // parent/name path, selects it before the buy.
        Toggle toggle = ((ShopItems)PlayerActions.Show("ShopManager.shopData"))[99].toggle;
        PlayerActions.Pointer(toggle.transform.parent.name + "/" + toggle.name, "up", new Vector2(0f, 0f));
        Engine.Frame();
        Press("Weapons/BuyButtonUSD");
    }

    static ItemState KnifeState(int index)
    {
        return ((ShopItems)PlayerActions.Show("ShopManager.shopData"))[index].state;
    }

    static string Receipt(string productId)
    {
        // This is the receipt that the store controller currently holds for the product.
        return ((IStoreController)PlayerActions.Show("IAPManager.controller")).products.all.First(p => p.definition.id == productId).receipt;
    }

    /// <summary>The store's product as a store callback hands it over, carrying the given receipt.</summary>
    static PurchaseEventArgs Delivery(string productId, string receipt)
    {
        Product product = ((IStoreController)PlayerActions.Show("IAPManager.controller")).products.all.First(p => p.definition.id == productId);
        // The receipt is written through reflection, and PurchaseEventArgs is built through its
        // non-public constructor that takes the product.
        typeof(Product).GetProperty("receipt").SetValue(product, receipt);
        return (PurchaseEventArgs)Activator.CreateInstance(typeof(PurchaseEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { product }, null);
    }

    [Fact]
    public void UnpaidPurchasesGrantNothingAndPaidOnesGrantOnceAndAreKept()
    {
        GameManager gameManager = ToMenu(folder);
        int coins = gameManager.playerData.coins;

        // Nothing is paid yet, so the knife, no-ads and the coin pack all leave the save
        // unchanged.
        BuyFantasyKnife();
        Golden("NoAds");
        Golden("CoinsPack1");
        Assert.False(gameManager.playerData.noAds);
        Assert.Equal(coins, gameManager.playerData.coins);
        Assert.Equal(ItemState.Closed, KnifeState(99));

        // The knife first: with the coins bought, no coin knife leads to the golden shop any more.
        StandInStore.MarkPaid(FantasyWeapon);
        BuyFantasyKnife();
        // Bought in the knife shop, it is also the knife in hand.
        Assert.Equal(ItemState.Selected, KnifeState(99));
        StandInStore.MarkPaid(NoAds);
        Golden("NoAds");
        StandInStore.MarkPaid(Coins1);
        Golden("CoinsPack1");
        Golden("CoinsPack1");
        Assert.True(gameManager.playerData.noAds);
        Assert.Equal(coins + 25000, gameManager.playerData.coins);

        // Restarting the scene on the folder shows that both grants were saved.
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

        // Neither a receipt in the expected JSON shape that the store never issued nor a string
        // that is not JSON grants anything.
        iap.ProcessPurchase(Delivery(NoAds, "{\"Store\":\"StandInStore\",\"TransactionID\":\"forged\",\"Payload\":\"" + NoAds + "\"}"));
        iap.ProcessPurchase(Delivery(Coins1, "not a receipt"));
        // OnPurchaseFailed throws for a duplicate transaction. With "{}" as the receipt it grants
        // nothing first.
        Assert.Throws<Exception>(() => iap.OnPurchaseFailed(Delivery(NoAds, "{}").purchasedProduct, PurchaseFailureReason.DuplicateTransaction));
        Assert.False(gameManager.playerData.noAds);
        Assert.Equal(coins, gameManager.playerData.coins);

        StandInStore.MarkPaid(Coins1);
        Golden("CoinsPack1");
        // This receipt is genuine but was issued for the coin pack, so no-ads is not granted: the
        // receipt must match the product.
        iap.ProcessPurchase(Delivery(NoAds, Receipt(Coins1)));
        Assert.False(gameManager.playerData.noAds);

        // A duplicate whose receipt validates is granted again.
        StandInStore.MarkPaid(NoAds);
        Golden("NoAds");
        // The flag is cleared so the duplicate path below can be seen granting it again.
        gameManager.playerData.noAds = false;
        Assert.Throws<Exception>(() => iap.OnPurchaseFailed(Delivery(NoAds, Receipt(NoAds)).purchasedProduct, PurchaseFailureReason.DuplicateTransaction));
        Assert.True(gameManager.playerData.noAds);
    }

    [Fact]
    public void RestoreBringsBackAPaidNonConsumable()
    {
        GameManager gameManager = ToMenu(folder);
        StandInStore.MarkPaid(NoAds);
        Golden("NoAds");
        StandInStore.MarkPaid(Coins1);
        Golden("CoinsPack1");
        int coins = gameManager.playerData.coins;
        // The save loses the purchase, as after a reinstall; today's daily prize is taken.
        gameManager.playerData.noAds = false;
        // With today's prize marked as taken, the restarted game reaches the menu whose Settings
        // button is pressed below.
        gameManager.playerDataU4.dailyPrizeLastDay = DateTime.UtcNow;
        // Backgrounding saves the changed data before the restart.
        PlayerActions.Background(true);

        GameScene.Start(folder);
        gameManager = GameScene.Get<GameManager>();
        Assert.False(gameManager.playerData.noAds);
        Assert.True(PlayerActions.Press("Menu/ButtonSettings"));
        Assert.True(PlayerActions.Press("Settings/ButtonRestoreIAP"));
        Engine.Frames(3);
        Assert.True(gameManager.playerData.noAds);
        // Restore brings back only the non-consumable, so the coins stay where the pack left them.
        Assert.Equal(coins, gameManager.playerData.coins);
        Assert.True(GameScene.Shown("GuiManager.popUpRestoreComplete.gameObject"));
    }
}
