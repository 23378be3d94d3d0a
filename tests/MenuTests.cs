using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests : IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();
    readonly List<string> activity = new List<string>();

    public MenuTests()
    {
        AndroidJavaObject.Handlers["exit"] = a => { activity.Add("exit"); return null; };
    }

    public void Dispose()
    {
        AndroidJavaObject.Handlers.Remove("exit");
        SystemInfo.deviceModel = "Stand-in Android device";
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    static void Play()
    {
        PlayerActions.Press("GameManager", "GDPRPlayNow");
        PlayerActions.Press("GuiManager", "ButtonSetDisclaimer", "False");
        GameScene.Get<GameManager>().RestoreSetTutorComplete();
        PlayerActions.Press("SubscriptionControl", "ButtonSubscriptionWindowClose");
    }

    static void BackKey()
    {
        Input.SetKeyDown(KeyCode.Escape);
        Engine.Frame();
    }

    [Fact]
    public void BackKeyGoesHomeFromPlayAndOnTheMenuSavesAndQuits()
    {
        GameScene.Start(folder);
        Play();
        GameManager gameManager = GameScene.Get<GameManager>();
        GuiManager guiManager = GameScene.Get<GuiManager>();
        Assert.Equal(GuiState.GamePlay, guiManager.GetCurrentGuiState());

        gameManager.playerData.newModsTutor = true;
        BackKey();
        Assert.Equal(GuiState.GamePlay, guiManager.GetCurrentGuiState());

        gameManager.playerData.newModsTutor = false;
        BackKey();
        Assert.Equal(GuiState.Menu, guiManager.GetCurrentGuiState());
        Assert.True(GameScene.Shown("GuiManager.menu.gameObject"));
        Assert.False(GameScene.Shown("GuiManager.gamePlay.gameObject"));
        Assert.Empty(activity);

        // Offline, the rate button opens the no-connection pop-up: the back key closes it first.
        Application.internetReachability = NetworkReachability.NotReachable;
        PlayerActions.Press("GuiManager", "ButtonRate");
        Assert.True(GameScene.Shown("GuiManager.popUpNoConnection.gameObject"));
        BackKey();
        Assert.False(GameScene.Shown("GuiManager.popUpNoConnection.gameObject"));
        Assert.Empty(activity);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        gameManager.SetMoney(25);
        int coins = gameManager.playerData.coins;
        BackKey();
        Assert.Equal(new[] { "exit" }, activity);

        GameScene.Start(folder);
        Assert.Equal(coins, GameScene.Get<GameManager>().playerData.coins);
    }

    [Fact]
    public void ConsentWindowShowsTheStoredDate()
    {
        GameScene.Start(folder);
        Play();
        DateTime agreed = DateTime.Now.AddDays(-2);
        GameScene.Get<GameManager>().playerDataU6.date = agreed;
        GameScene.Get<GameManager>().SavePlayerData();

        GameScene.Start(folder);
        PlayerActions.Press("GuiManager", "ButtonSettings");
        PlayerActions.Press("GuiManager", "ButtonConcent");
        Assert.True(GameScene.Shown("GuiManager.concent.gameObject"));
        Assert.Equal(agreed.ToUniversalTime().ToString(), PlayerActions.Show("GuiManager.agreePrivacyText.text"));
    }

    [Fact]
    public void EggPaysACoinATapAndStopsAfter51()
    {
        GameScene.Start(folder);
        GameManager gameManager = GameScene.Get<GameManager>();
        int coins = gameManager.playerData.coins;
        for (int i = 0; i < 51; i++) PlayerActions.Pointer("Egg", "down", Vector2.zero);
        Assert.Equal(coins + 51, gameManager.playerData.coins);
        PlayerActions.Pointer("Egg", "down", Vector2.zero);
        Assert.Equal(coins + 51, gameManager.playerData.coins);
    }

    [Fact]
    public void AListedDeviceModelGetsTheSafeZoneAndAnotherDoesNot()
    {
        SystemInfo.deviceModel = "iPhone9,1";
        GameScene.Start(folder);
        Play();
        Assert.False((bool)PlayerActions.Show("GuiManager.iphoneXsafeZone"));
        Assert.Equal(0f, ((Vector2)PlayerActions.Show("GuiManager.downButtonGroup.anchoredPosition")).y);
        GameScene.Get<GameManager>().SavePlayerData();

        SystemInfo.deviceModel = "iPhone11,2";
        GameScene.Start(folder);
        Assert.True((bool)PlayerActions.Show("GuiManager.iphoneXsafeZone"));
        Assert.Equal(105f, ((Vector2)PlayerActions.Show("GuiManager.downButtonGroup.anchoredPosition")).y);
    }
}
