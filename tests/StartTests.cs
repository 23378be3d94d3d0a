/*
 * Runs the game scene twice on one save folder to check that the first launch creates a default
 * save and walks through consent, disclaimer and subscription screens, and that the second launch
 * loads that save. Between the runs, the tutorial earns coins and Escape leaves gameplay.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : System.IDisposable
{
    /// <summary>
    /// Each test instance gets its own save folder, and Dispose deletes it recursively so saves
    /// never carry over between tests.
    /// </summary>
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    [Fact]
    public void FirstRunAsksConsentThenTheSecondRunLoadsTheSave()
    {
        GameScene.Start(folder);
        GameManager gameManager = GameScene.Get<GameManager>();
        // The first start must already have written all eleven keys, save1 through save11, before
        // any input.
        for (int i = 1; i <= 11; i++) Assert.True(PlayerPrefs.HasKey("save" + i));
        Assert.Equal(100, gameManager.playerData.coins);
        Assert.True(gameManager.playerData.swipeTutor);
        Assert.True(GameScene.Shown("GuiManager.gdprWindow"));
        Assert.False(gameManager.playerDataU6.policyAgree);

        PlayerActions.Press("gdprWindow/PlayNow");
        Assert.True(gameManager.playerDataU6.policyAgree);
        // Agreeing stamps the current time, and up to one minute of difference is allowed for a
        // slow run.
        Assert.InRange((DateTime.Now - (DateTime)gameManager.playerDataU6.date).TotalMinutes, 0, 1);
        Assert.False(GameScene.Shown("GuiManager.gdprWindow"));
        Assert.True(GameScene.Shown("GuiManager.disclaimer"));

        PlayerActions.Press("disclaimer/Ok");
        Assert.False(GameScene.Shown("GuiManager.disclaimer"));
        Assert.True(GameScene.Shown("SubscriptionControl.subscriptionWindow"));

        // 600 frames give the splash screen time to close on its own.
        Engine.Frames(600);
        Assert.False(GameScene.Shown("SplashScreenController.splashScreenGo"));

        PlayerActions.Press("subscriptionWindow/Close");
        Assert.Equal(GuiState.GamePlay, GameScene.Get<GuiManager>().GetCurrentGuiState());
        // The first-run tutorial, as GameScene.Play plays it: its sticks earn coins.
        GameScene.Tutorial();
        int coins = gameManager.playerData.coins;
        Assert.True(coins > 100);
        Input.SetKeyDown(KeyCode.Escape);
        Engine.Frame();
        Assert.Equal(GuiState.Menu, GameScene.Get<GuiManager>().GetCurrentGuiState());
        Input.SetKeyDown(KeyCode.Escape);
        Engine.Frame();

        // Restarting on the same folder must restore the coins earned above, and because
        // policyAgree stayed true the consent window is not shown again.
        GameScene.Start(folder);
        gameManager = GameScene.Get<GameManager>();
        Assert.Equal(coins, gameManager.playerData.coins);
        Assert.True(gameManager.playerDataU6.policyAgree);
        Assert.False(GameScene.Shown("GuiManager.gdprWindow"));
    }
}
