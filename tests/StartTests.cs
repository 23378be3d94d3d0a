using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : System.IDisposable
{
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
        for (int i = 1; i <= 11; i++) Assert.True(PlayerPrefs.HasKey("save" + i));
        Assert.Equal(100, gameManager.playerData.coins);
        Assert.True(gameManager.playerData.swipeTutor);
        Assert.True(GameScene.Shown("GuiManager.gdprWindow"));

        PlayerActions.Press("GameManager", "GDPRPlayNow");
        Assert.True(gameManager.playerDataU6.policyAgree);
        Assert.True(AdNetwork.Initialized);
        Assert.True(GameScene.Shown("GuiManager.disclaimer"));

        PlayerActions.Press("GuiManager", "ButtonSetDisclaimer", "False");
        Assert.False(GameScene.Shown("GuiManager.disclaimer"));
        Assert.True(GameScene.Shown("SubscriptionControl.subscriptionWindow"));

        Engine.Frames(600);
        Assert.False(GameScene.Shown("SplashScreenController.splashScreenGo"));

        gameManager.SetMoney(50);
        gameManager.RestoreSetTutorComplete();
        PlayerActions.Press("SubscriptionControl", "ButtonSubscriptionWindowClose");
        Assert.Equal(GuiState.GamePlay, GameScene.Get<GuiManager>().GetCurrentGuiState());
        Input.SetKeyDown(KeyCode.Escape);
        Engine.Frame();
        Assert.Equal(GuiState.Menu, GameScene.Get<GuiManager>().GetCurrentGuiState());
        Input.SetKeyDown(KeyCode.Escape);
        Engine.Frame();

        GameScene.Start(folder);
        gameManager = GameScene.Get<GameManager>();
        Assert.Equal(150, gameManager.playerData.coins);
        Assert.True(gameManager.playerDataU6.policyAgree);
        Assert.False(GameScene.Shown("GuiManager.gdprWindow"));
    }
}
