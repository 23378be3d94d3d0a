/*
 * Exercises the knife shop from the menu: buying with coins, the sale price, knives opened by
 * watching videos, achievements for owned knives, and the page the shop scrolls to. StartInMenu
 * brings the game to the menu with a chosen coin count. Its first call in a test plays the first
 * run through to the menu; later calls restart from the saved folder, which is why played is
 * instance state. Tap selects a knife row by a pointer event and is also used by other test
 * classes. Shown reads which shop button is visible.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : System.IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();
    /// <summary>
    /// False until the first StartInMenu call. xUnit makes a new instance for each test, so every
    /// test begins with a first run.
    /// </summary>
    bool played;

    public void Dispose()
    {
        // Removes the handler StartInMenu installs, so it does not answer for other tests.
        AndroidJavaObject.Handlers.Remove("hasVideoAds");
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>Starts the game in the menu with the given coins: a first run played through its tutorial, or a returning player.</summary>
    GameManager StartInMenu(int coins)
    {
        // The hasVideoAds Java call is answered with AdNetwork.RewardedVideoLoaded, so video
        // knives have a video to offer.
        AndroidJavaObject.Handlers["hasVideoAds"] = a => AdNetwork.RewardedVideoLoaded;
        GameManager gameManager;
        if (played)
        {
            GameScene.Start(folder);
            gameManager = GameScene.Get<GameManager>();
        }
        else
        {
            gameManager = GameScene.ToMenu(folder);
            // Today's daily prize is taken, so the returning starts open in the menu.
            gameManager.playerDataU4.dailyPrizeLastDay = System.DateTime.UtcNow;
        }
        played = true;
        // Coins are set on the loaded data after the start, so they override whatever the save
        // held.
        gameManager.playerData.coins = coins;
        return gameManager;
    }

    static void OpenShop()
    {
        PlayerActions.Press("ButtonCollect");
        Engine.Frame();
    }

    static ShopItems Shop()
    {
        return (ShopItems)Resources.Load("Shop/ShopItems");
    }

    /// <summary>The player taps a knife's row in the shop.</summary>
    internal static void Tap(ShopItem item)
    {
        // The pointer path is the row's parent group name, a slash, and the toggle's name; an up
        // event on it is the tap.
        PlayerActions.Pointer(item.toggle.transform.parent.name + "/" + item.toggle.name, "up", new Vector2(0f, 0f));
        Engine.Frame();
    }

    static bool Shown(string button)
    {
        return GameScene.Shown("ShopManager." + button + ".gameObject");
    }

    [Fact]
    public void BuyingACoinKnifeOpensSelectsAndKeepsItAndAnOwnedOneIsSelected()
    {
        GameManager gameManager = StartInMenu(300);
        OpenShop();
        Assert.True(GameScene.Shown("GuiManager.weapons.gameObject"));
        // A swipe to the left on the knives turns to the next page.
        foreach (string phase in new[] { "down", "drag", "up" }) PlayerActions.Pointer("groupL/Item5", phase, new Vector2(phase == "down" ? 900f : 500f, 800f));
        Engine.Frames(70);
        // After 70 frames the scroll has settled with offsetMin.x at -650.
        Assert.Equal(-650f, ((RectTransform)PlayerActions.Show("AutoScroller.rect")).offsetMin.x);
        Tap(Shop()[1]);
        Assert.True(Shown("buyButton"));
        Assert.Equal("Knife0", gameManager.GetCurrentWeapons().name);

        PlayerActions.Press("Weapons/BuyButton");
        // 300 coins minus the price of knife 1 leaves 50, so that knife costs 250.
        Assert.Equal(50, gameManager.playerData.coins);
        // Buying selects the new knife and turns the previously selected one back to Open.
        Assert.Equal(ItemState.Selected, Shop()[1].state);
        Assert.Equal(ItemState.Open, Shop()[0].state);
        Assert.Equal("Knife1", gameManager.GetCurrentWeapons().name);

        // The restart from the folder shows that the coins, the knife state and the selection were
        // saved.
        GameScene.Start(folder);
        gameManager = GameScene.Get<GameManager>();
        Assert.Equal(50, gameManager.playerData.coins);
        Assert.Equal(ItemState.Selected, gameManager.playerData.weaponStates[1]);
        Assert.Equal("Knife1", gameManager.GetCurrentWeapons().name);

        OpenShop();
        // Tapping an owned knife selects it with no purchase and turns the other one back to Open.
        Tap(Shop()[0]);
        Assert.Equal(ItemState.Selected, Shop()[0].state);
        Assert.Equal(ItemState.Open, Shop()[1].state);
        Assert.Equal("Knife0", gameManager.GetCurrentWeapons().name);
    }

    [Fact]
    public void ATappedKnifeShowsItsName()
    {
        StartInMenu(0);
        OpenShop();
        Tap(Shop()[1]);
        // The name shows both for a closed knife and for an owned one.
        Assert.True(GameScene.Shown("ShopManager.weaponNameGo"));
        Tap(Shop()[0]);
        Assert.True(GameScene.Shown("ShopManager.weaponNameGo"));
    }

    [Fact]
    public void TooFewCoinsOffersCoinsAndTheSaleKnifeCostsItsSalePrice()
    {
        GameManager gameManager = StartInMenu(200);
        OpenShop();
        ShopItem sale = Shop().GetNowSale();
        // full is any other closed knife, so it is charged its full price.
        ShopItem full = Shop().GetClosedInGame().First(i => i != sale);

        Tap(full);
        // 200 coins is too few for the full price, so the get-coins button replaces the buy
        // button.
        Assert.False(Shown("buyButton"));
        Assert.True(Shown("getCoinsButton"));
        Assert.Equal(ItemState.Closed, full.state);

        Tap(sale);
        Assert.True(Shown("buyButton"));
        // The sale price reads 175, and 200 - 175 leaves 25 coins.
        Assert.Equal("175", sale.priceText.text);
        PlayerActions.Press("Weapons/BuyButton");
        Assert.Equal(25, gameManager.playerData.coins);
        Assert.Equal(ItemState.Selected, sale.state);
        Assert.Equal(ItemState.Closed, full.state);
    }

    [Fact]
    public void AnAdsKnifeOpensAfterItsCountOfVideosKeptOverAReload()
    {
        GameManager gameManager = StartInMenu(0);
        OpenShop();
        ShopItem knife = Shop()[5];
        Assert.Equal(PriceType.Ads, knife.priceType);
        // For an Ads knife, price holds the number of videos needed: 3.
        Assert.Equal(3f, knife.price);
        Tap(knife);
        Assert.True(Shown("watchAdsButton"));
        PlayerActions.Press("Weapons/WatchAdsButton");
        PlayerActions.Press("Weapons/WatchAdsButton");
        Assert.Equal(ItemState.Closed, knife.state);
        // Two videos leave it closed with one to go, and that count is shown as its price text.
        Assert.Equal("1", knife.priceText.text);

        gameManager = StartInMenu(0);
        // The remaining count survives the restart as weaponsAdsPrice[0] = 1, and one more video
        // opens and selects the knife without touching coins.
        Assert.Equal(1f, gameManager.playerData.weaponsAdsPrice[0]);
        OpenShop();
        knife = Shop()[5];
        Tap(knife);
        PlayerActions.Press("Weapons/WatchAdsButton");
        Assert.Equal(ItemState.Selected, knife.state);
        Assert.Equal(0, gameManager.playerData.coins);
        Assert.Equal("Knife5", gameManager.GetCurrentWeapons().name);
    }

    [Fact]
    public void OwningTheFirstTwelveThenAllKnivesGrantsAchievements14And19AndTheShopOpensOnTheSelectedKnifesPage()
    {
        GameManager gameManager = StartInMenu(0);
        List<ItemState> states = gameManager.playerData.weaponStates;
        // Knives 1 to 11, plus knife 0, which is selected from the start, make up the first
        // twelve.
        for (int i = 1; i < 12; i++) states[i] = ItemState.Open;
        // Backgrounding saves the states; Engine.Frame(5.1f) runs after the restart, before the
        // achievements are read.
        PlayerActions.Background(true);
        gameManager = StartInMenu(0);
        Engine.Frame(5.1f);
        // Index 14 opens with twelve knives owned, while 19 stays closed until every knife is
        // owned.
        Assert.Equal(AchivmentState.Open, gameManager.playerData.achivmentStates[14]);
        Assert.Equal(AchivmentState.Closed, gameManager.playerData.achivmentStates[19]);

        states = gameManager.playerData.weaponStates;
        for (int i = 12; i < states.Count; i++) states[i] = ItemState.Open;
        PlayerActions.Background(true);
        gameManager = StartInMenu(0);
        Engine.Frame(5.1f);
        Assert.Equal(AchivmentState.Open, gameManager.playerData.achivmentStates[19]);

        // With a knife of page M3 selected, the shop opens again on that page.
        OpenShop();
        // Knife 65 sits in groupM3. After closing and reopening, the shop settles on that page
        // with offsetMin.x at -3324.
        Tap(Shop()[65]);
        PlayerActions.Press("Weapons/ButtonClose");
        OpenShop();
        Engine.Frames(70);
        Assert.Equal("groupM3", Shop()[65].toggle.transform.parent.name);
        Assert.Equal(-3324f, ((RectTransform)PlayerActions.Show("AutoScroller.rect")).offsetMin.x);
    }
}
