/*
 * Tests the menu: the back key in play, in pop-ups and on the menu, the egg's coin taps, the
 * safe-zone layout by device model, and the no-connection pop-up's dimming. The constructor
 * records each "exit" call the game makes through AndroidJavaObject into activity, so tests can
 * check that quitting happens only from the menu. Static settings the tests change, such as the
 * device model, reachability and the handler, are restored in Dispose.
 */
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
        // The handler returns null and only records the call.
        AndroidJavaObject.Handlers["exit"] = a => { activity.Add("exit"); return null; };
    }

    public void Dispose()
    {
        AndroidJavaObject.Handlers.Remove("exit");
        SystemInfo.deviceModel = "Stand-in Android device";
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    static void BackKey()
    {
        Input.SetKeyDown(KeyCode.Escape);
        // One frame lets the game's Update see the key press.
        Engine.Frame();
    }

    [Fact]
    public void BackKeyGoesHomeFromPlayAndOnTheMenuSavesAndQuits()
    {
        GameManager gameManager = GameScene.Play(folder);
        GuiManager guiManager = GameScene.Get<GuiManager>();
        Assert.Equal(GuiState.GamePlay, guiManager.GetCurrentGuiState());

        // While newModsTutor is set, the back key leaves play untouched.
        gameManager.playerData.newModsTutor = true;
        BackKey();
        Assert.Equal(GuiState.GamePlay, guiManager.GetCurrentGuiState());

        gameManager.playerData.newModsTutor = false;
        BackKey();
        Assert.Equal(GuiState.Menu, guiManager.GetCurrentGuiState());
        Assert.True(GameScene.Shown("GuiManager.menu.gameObject"));
        Assert.False(GameScene.Shown("GuiManager.gamePlay.gameObject"));
        // Going home from play does not quit.
        Assert.Empty(activity);

        // Offline, the settings' promo-code button opens the no-connection pop-up (the menu's rate button is hidden by
        // the game at start): the back key closes it first, then leaves the settings.
        Application.internetReachability = NetworkReachability.NotReachable;
        PlayerActions.Press("Menu/ButtonSettings");
        PlayerActions.Press("Settings/ButtonPromoCode");
        Assert.True(GameScene.Shown("GuiManager.popUpNoConnection.gameObject"));
        BackKey();
        Assert.False(GameScene.Shown("GuiManager.popUpNoConnection.gameObject"));
        Assert.Equal(GuiState.Settings, guiManager.GetCurrentGuiState());
        BackKey();
        Assert.Equal(GuiState.Menu, guiManager.GetCurrentGuiState());
        Assert.Empty(activity);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        // An egg tap just before the quit adds a coin; the reload then shows the coins were saved
        // on exit.
        PlayerActions.Pointer("Egg", "down", new Vector2(0f, 0f));
        int coins = gameManager.playerData.coins;
        BackKey();
        // On the menu with no pop-up open, the back key quits exactly once.
        Assert.Equal(new[] { "exit" }, activity);

        GameScene.Start(folder);
        Assert.Equal(coins, GameScene.Get<GameManager>().playerData.coins);
    }

    [Fact]
    public void EggPaysACoinATapAndStopsAfter51()
    {
        GameScene.Start(folder);
        GameManager gameManager = GameScene.Get<GameManager>();
        int coins = gameManager.playerData.coins;
        // Each of the 51 taps adds one coin.
        for (int i = 0; i < 51; i++) PlayerActions.Pointer("Egg", "down", new Vector2(0f, 0f));
        Assert.Equal(coins + 51, gameManager.playerData.coins);
        // A 52nd tap adds nothing.
        PlayerActions.Pointer("Egg", "down", new Vector2(0f, 0f));
        Assert.Equal(coins + 51, gameManager.playerData.coins);
    }

    [Fact]
    public void AListedDeviceModelGetsTheSafeZoneAndAnotherDoesNot()
    {
        SystemInfo.deviceModel = "iPhone9,1";
        GameScene.Play(folder);
        // The first model gets no safe zone and leaves the bottom buttons at y 0.
        Assert.False((bool)PlayerActions.Show("GuiManager.iphoneXsafeZone"));
        Assert.Equal(0f, ((Vector2)PlayerActions.Show("GuiManager.downButtonGroup.anchoredPosition")).y);
        // A player past the next-mode hints (the bottom buttons stay put while they run).
        GameScene.Get<GameManager>().playerData.gotoNextModsTutor = false;
        PlayerActions.Background(true);

        SystemInfo.deviceModel = "iPhone11,2";
        GameScene.Start(folder);
        // The second model is listed: the safe zone is on and the bottom buttons move up to y 105.
        Assert.True((bool)PlayerActions.Show("GuiManager.iphoneXsafeZone"));
        Assert.Equal(105f, ((Vector2)PlayerActions.Show("GuiManager.downButtonGroup.anchoredPosition")).y);
    }

    [Fact]
    public void TheNoConnectionPopUpDimsTheScreenAndItsOkClearsIt()
    {
        GameScene.ToMenu(folder);
        Application.internetReachability = NetworkReachability.NotReachable;
        PlayerActions.Press("Menu/ButtonSettings");
        PlayerActions.Press("Settings/ButtonPromoCode");
        // The pop-up dims the screen, shown by fadeStatus 1.
        Assert.Equal(1, PlayerActions.Show("GuiManager.fadeStatus"));
        Assert.True(PlayerActions.Press("popUpNoConnection/Ok"));
        // Seventy frames let the fade run out, ending with the image disabled and status 0.
        Engine.Frames(70);
        Assert.False((bool)PlayerActions.Show("GuiManager.fadeImage.enabled"));
        Assert.Equal(0, PlayerActions.Show("GuiManager.fadeStatus"));
    }
}
