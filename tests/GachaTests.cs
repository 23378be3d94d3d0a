/*
 * Exercises the chest from the menu. It covers a ready chest's coin piles at 25 coins each, the
 * video bonus chest, the knife on the fifth opening, the reminder notification and the
 * thirty-minute wait. Each test starts in the menu with zero coins and no scheduled notifications.
 * It then taps through the chest by control paths and reads GachaControl's fields. Readiness
 * follows playerData.lastGachaSpinDate, which tests move in UTC, and time passes through Wait in
 * quarter-second frames.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GachaTests : IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        AndroidJavaObject.Handlers.Remove("hasVideoAds");
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>Starts the game past consent and tutorial, in the menu, with no coins; the device has a video or not.</summary>
    GameManager StartInMenu(bool videoLoaded)
    {
        // The lambda captures videoLoaded, so one test setting serves every later ad query.
        AndroidJavaObject.Handlers["hasVideoAds"] = a => videoLoaded && AdNetwork.RewardedVideoLoaded;
        GameManager gameManager = GameScene.ToMenu(folder);
        NotificationManager.CancelAll();
        gameManager.playerData.coins = 0;
        return gameManager;
    }

    static void Wait(float seconds)
    {
        // Seconds become quarter-second frames, rounded up: 2.5 gives 10 frames and 1 gives 4.
        Engine.Frames((int)Math.Ceiling(seconds / 0.25f), 0.25f);
    }

    static void Press(string control)
    {
        PlayerActions.Press(control);
        // One frame after each press lets the UI react before the next step.
        Engine.Frame();
    }

    /// <summary>Opens the ready chest and taps through it; answers the coin piles shown.</summary>
    static int OpenChest()
    {
        Press("Menu/ButtonGacha");
        Assert.True(GameScene.Shown("GachaControl.gachaPack"));
        Wait(1);
        return TapThrough();
    }

    static int TapThrough()
    {
        // The result is the number of coin objects left active, that is, the piles the chest paid.
        for (int i = 0; i < 8; i++) Press("gachaPack/Tap");
        return ((GameObject[])PlayerActions.Show("GachaControl.coins")).Count(c => c.activeSelf);
    }

    static string Minutes()
    {
        return (string)PlayerActions.Show("GachaControl.gachaSpanTextM.text");
    }

    [Fact]
    public void TheFirstReadyChestPaysCoinsAndAVideoGivesASecondOneKeptAfterAReload()
    {
        GameManager gameManager = StartInMenu(true);
        int piles = OpenChest();
        Assert.InRange(piles, 2, 5);
        Wait(5);
        // Each pile adds 25 coins, so 3 piles pay 75.
        Assert.Equal(piles * 25, gameManager.playerData.coins);
        Wait(2.5f);
        Assert.True(GameScene.Shown("GachaControl.rewardNewChest"));

        Press("rewardNewChest/Ok");
        TapThrough();
        Wait(5);
        // The second chest's pay is whatever came in beyond the first chest's piles; it must be 2
        // to 5 piles of 25.
        int second = gameManager.playerData.coins - piles * 25;
        Assert.True(second >= 50 && second <= 125 && second % 25 == 0, "second chest paid " + second);
        Wait(4);
        Assert.False(GameScene.Shown("GachaControl.gachaPack"));
        Assert.Equal("29", Minutes());
        int coins = gameManager.playerData.coins;

        GameScene.Start(folder);
        Assert.Equal(coins, GameScene.Get<GameManager>().playerData.coins);
        // Two chests were opened but the count is 1, so the video bonus chest is not counted, and
        // the count is saved.
        Assert.Equal(1, GameScene.Get<GameManager>().playerData.gachaOpenCount);
    }

    [Fact]
    public void TheFifthChestGivesAKnifeAndTheReminderIsScheduledThenCleared()
    {
        GameManager gameManager = StartInMenu(false);
        // With four openings already counted, this opening is the fifth, which gives a knife
        // instead of coins.
        gameManager.playerData.gachaOpenCount = 4;
        OpenChest();
        // Single also asserts that exactly one of the 125 weapon objects is active.
        int won = Enumerable.Range(0, 125).Single(i => PlayerActions.FindObject("gachaWeapons/Weapon" + i).activeSelf);
        Assert.Equal(0, gameManager.playerData.coins);
        Assert.Equal("Knife" + won, gameManager.GetCurrentWeapons().name);
        // The won knife becomes the selected weapon without costing coins.
        Assert.Equal(ItemState.Selected, gameManager.playerData.weaponStates[won]);

        Wait(2);
        Assert.True(GameScene.Shown("GachaControl.popUpRemind.gameObject"));
        Press("popUpRemind/Yes");
        // Yes schedules one notification with a 30-minute delay.
        Assert.Equal(TimeSpan.FromMinutes(30), ((NotificationParams)NotificationManager.Scheduled.Single()).Delay);
        Wait(2);
        Assert.True(GameScene.Shown("GuiManager.weapons.gameObject"));

        PlayerActions.Press("Weapons/ButtonClose");
        // A spin time 31 minutes back makes the chest ready again.
        gameManager.playerData.lastGachaSpinDate = DateTime.UtcNow.AddMinutes(-31);
        Wait(2.5f);
        OpenChest();
        Wait(10);
        Assert.Single(NotificationManager.Scheduled);
        Press("popUpRemind/No");
        // No cancels the reminder that was still scheduled.
        Assert.Empty(NotificationManager.Scheduled);
    }

    [Fact]
    public void AKnifeDropWhoseLastRerollLandsOnTheOnlyUnownedKnifeGivesThatKnife()
    {
        GameManager gameManager = StartInMenu(false);
        gameManager.playerData.gachaOpenCount = 4;
        // A seed whose 125 draws meet the one unowned knife only at the last one.
        int[] draws = null;
        // First stops at the matching seed, so draws still holds that seed's sequence when it
        // returns.
        int seed = Enumerable.Range(1, 100).First(s =>
        {
            UnityEngine.Random.InitState(s);
            draws = Enumerable.Range(0, 125).Select(i => UnityEngine.Random.Range(0, 125)).ToArray();
            // Knife 0 is ruled out by the draws[124] != 0 check.
            return draws[124] != 0 && !draws.Take(124).Contains(draws[124]);
        });
        int unowned = draws[124];
        ShopItems shop = (ShopItems)Resources.Load("Shop/ShopItems");
        // Every knife from 1 to 124 is marked owned except the chosen one.
        for (int i = 1; i < 125; i++) shop[i].state = i == unowned ? ItemState.Closed : ItemState.Open;
        Press("Menu/ButtonGacha");
        Wait(1);
        Press("gachaPack/Tap");
        // Reseeding just before the drawing tap makes the game's random draws repeat the
        // precomputed sequence.
        UnityEngine.Random.InitState(seed);
        Press("gachaPack/Tap");
        Assert.True(PlayerActions.FindObject("gachaWeapons/Weapon" + unowned).activeSelf);
        Assert.NotEqual(ItemState.Closed, shop[unowned].state);
        Assert.Equal(0, ((GameObject[])PlayerActions.Show("GachaControl.coins")).Count(c => c.activeSelf));
    }

    [Fact]
    public void BeforeThirtyMinutesNothingOpensASkipVideoMakesItReadyAndAClockSetBackRestartsTheWait()
    {
        GameManager gameManager = StartInMenu(true);
        gameManager.playerData.lastGachaSpinDate = DateTime.UtcNow.AddMinutes(-10);
        Press("Menu/ButtonGacha");
        // With a spin only 10 minutes back, a press opens nothing.
        Assert.False(GameScene.Shown("GachaControl.gachaPack"));
        Assert.Equal("29", Minutes());

        Press("Menu/ButtonGacha");
        Assert.False(GameScene.Shown("GachaControl.gachaPack"));
        // A second press on a chest that is not ready offers the skip pop-up and pays nothing.
        Assert.True(GameScene.Shown("GachaControl.popUpSkip.gameObject"));
        Assert.Equal(0, gameManager.playerData.coins);

        Press("popUpSkip/Yes");
        Wait(2.5f);
        // Accepting the video makes the chest ready, shown as "00".
        Assert.Equal("00", Minutes());

        // The device clock goes back an hour (the stand-in has no device clock: the saved spin time moves an hour ahead,
        // which is what the game compares): the ready chest does not open and the wait starts again from now.
        gameManager.playerData.lastGachaSpinDate = gameManager.playerData.lastGachaSpinDate.AddHours(1);
        Press("Menu/ButtonGacha");
        Assert.False(GameScene.Shown("GachaControl.gachaPack"));
        Assert.Equal("29", Minutes());
        // The wait restarts from the current time, and nothing has been opened.
        Assert.InRange((DateTime.UtcNow - gameManager.playerData.lastGachaSpinDate).TotalMinutes, 0, 1);
        Assert.Equal(0, gameManager.playerData.gachaOpenCount);
    }
}
