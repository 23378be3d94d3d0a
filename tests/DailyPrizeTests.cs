/*
 * Drives the daily-prize flow end to end through the game scene, with each test using its own save
 * folder. Each test edits the streak day and last-claim time held in playerDataU4, then restarts
 * the scene to see what the game decides at start. Every edit must be written with SavePlayerData
 * or a trip to the background before Restart, because the restart reads only the folder. Claims go
 * through button presses, followed by enough frames for the collect animations to finish.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class DailyPrizeTests : IDisposable
{
    /// <summary>
    /// A fresh folder per test instance keeps saved progress from leaking between tests; Dispose
    /// deletes it recursively.
    /// </summary>
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>A player who agreed and played the tutorial through, then left the app (the game saves).</summary>
    GameManager Agreed()
    {
        GameManager gameManager = GameScene.Play(folder);
        // Going to the background makes the game save, so a later Restart loads this agreed,
        // post-tutorial player.
        PlayerActions.Background(true);
        return gameManager;
    }

    static GameManager Restart(string folder)
    {
        // Start rebuilds the scene from the folder, so any GameManager fetched before it is stale
        // and only the returned one reflects the reload.
        GameScene.Start(folder);
        return GameScene.Get<GameManager>();
    }

    static GuiState State()
    {
        return GameScene.Get<GuiManager>().GetCurrentGuiState();
    }

    [Fact]
    public void ClaimsPayDayOneOnceThenTheNextDaysKnife()
    {
        Agreed();
        GameManager gameManager = Restart(folder);
        int coins = gameManager.playerData.coins;
        Assert.Equal(GuiState.DailyPrize, State());
        Assert.True(GameScene.Shown("GuiManager.dailyPrize.gameObject"));

        PlayerActions.Press("DailyPrize/ButtonGet");
        Engine.Frames(6, 0.1f);
        // The collect button is pressed twice, yet the assertion below expects exactly 100 coins,
        // so the second press must pay nothing.
        PlayerActions.Press("CollectGroup/GetButton");
        PlayerActions.Press("CollectGroup/GetButton");
        Engine.Frames(40, 0.1f);
        Assert.Equal(coins + 100, gameManager.playerData.coins);
        Assert.Equal(GuiState.Menu, State());

        gameManager = Restart(folder);
        Assert.Equal(GuiState.Menu, State());
        Assert.Equal(1, gameManager.playerDataU4.dailyPrizeDay);
        // The claim time is stored in UTC at the moment of the claim, so it must lie within the
        // last five minutes.
        Assert.InRange(((DateTime)gameManager.playerDataU4.dailyPrizeLastDay - DateTime.UtcNow).TotalMinutes, -5, 0);

        // Moving the last claim 25 hours back makes the next start treat a prize as due; the test
        // expects the panel again, showing day two's knife 60.
        gameManager.playerDataU4.dailyPrizeLastDay = DateTime.UtcNow.AddHours(-25);
        gameManager.SavePlayerData();
        gameManager = Restart(folder);
        Assert.Equal(GuiState.DailyPrize, State());
        PlayerActions.Press("DailyPrize/ButtonGet");
        Assert.True(GameScene.Shown("DailyPrizeControl.weaponGo"));
        Assert.True(PlayerActions.FindObject("Canvas/DailyPrize/Weapon/Knife60").activeSelf);
        Engine.Frames(6, 0.1f);
        PlayerActions.Press("CollectGroup/GetButton");
        Engine.Frames(10, 0.1f);
        Assert.True(GameScene.Get<ShopManager>().Exists(60));
        Assert.Equal(GuiState.Weapons, State());
        Assert.Equal(2, gameManager.playerDataU4.dailyPrizeDay);
        Assert.False(GameScene.Shown("DailyPrizeControl.weaponGo"));
    }

    [Fact]
    public void AClaimTwoDaysAheadResetsTheStreakAndLocksTheDailyKnives()
    {
        GameManager gameManager = Agreed();
        // Knife 60 is opened and the streak is set to day 3, with the last claim 36 hours in the
        // future; at that offset the start changes nothing.
        gameManager.playerData.weaponStates[60] = ItemState.Open;
        gameManager.playerDataU4.dailyPrizeDay = 3;
        gameManager.playerDataU4.dailyPrizeLastDay = DateTime.UtcNow.AddHours(36);
        gameManager.SavePlayerData();

        gameManager = Restart(folder);
        Assert.Equal(GuiState.Menu, State());
        Assert.Equal(3, gameManager.playerDataU4.dailyPrizeDay);
        Assert.True(GameScene.Get<ShopManager>().Exists(60));

        // At 60 hours ahead the start resets the streak to 0, closes knife 60 again and offers the
        // first day's 100-coin gift.
        gameManager.playerDataU4.dailyPrizeLastDay = DateTime.UtcNow.AddHours(60);
        gameManager.SavePlayerData();
        gameManager = Restart(folder);
        Assert.Equal(0, gameManager.playerDataU4.dailyPrizeDay);
        Assert.False(GameScene.Get<ShopManager>().Exists(60));
        Assert.Equal(GuiState.DailyPrize, State());
        Assert.Equal(100, GameScene.Get<DailyPrizeControl>().GetCurDayGiftType().coinsAmount);
    }

    [Fact]
    public void RewardWindowGivesTheKnifeOrTheCoinsOfItsPrize()
    {
        GameManager gameManager = Agreed();
        RewardWindow rewardWindow = GameScene.Get<RewardWindow>();
        // ButtonCollectGift is called directly with hand-built prize params, so the reward window
        // is tested apart from the daily-prize panel; a knife prize ends on the Weapons screen.
        rewardWindow.ButtonCollectGift(new PrizeParams { prizeType = PrizeType.Knife, knifeIndex = 70 });
        Assert.True(GameScene.Shown("RewardWindow.rewardWindowGo"));
        PlayerActions.Press("rewardWindowGo/GetGift");
        Engine.Frames(10, 0.1f);
        Assert.True(GameScene.Get<ShopManager>().Exists(70));
        Assert.Equal(GuiState.Weapons, State());
        Assert.False(GameScene.Shown("RewardWindow.rewardWindowGo"));

        int coins = gameManager.playerData.coins;
        // A money prize instead adds its coinsAmount and returns to the menu.
        rewardWindow.ButtonCollectGift(new PrizeParams { prizeType = PrizeType.Money, coinsAmount = 300 });
        PlayerActions.Press("rewardWindowGo/GetGift");
        Engine.Frames(40, 0.1f);
        Assert.Equal(coins + 300, gameManager.playerData.coins);
        Assert.False(GameScene.Shown("RewardWindow.rewardWindowGo"));
        Assert.Equal(GuiState.Menu, State());
    }
}
