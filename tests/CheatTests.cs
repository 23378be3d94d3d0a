/*
 * Checks the hidden code field. Ten presses on the cheat area, made while the settings window
 * stays open, show the field. Codes entered before the admin key close it without effect. After
 * the key, the money code adds 500000 coins and the knives code opens every weapon but one.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CheatTests : IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    static void Presses(int count)
    {
        for (int i = 0; i < count; i++) PlayerActions.Pointer("CheatArea", "down", new Vector2(0f, 0f));
    }

    [Fact]
    public void TenPressesOpenTheFieldAndCodesWorkOnlyAfterTheKey()
    {
        GameScene.Start(folder);
        CheatsData data = ScriptableObject.CreateInstance<CheatsData>();
        data.adminKey = "test-key";
        data.moneyCode = "test-money";
        data.allKnivesCode = "test-knives";
        // Sets the controller's private data field by reflection, so that the codes the test
        // enters are the ones the controller checks.
        typeof(CheatController).GetField("data", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GameScene.Get<CheatController>(), data);
        GameManager gameManager = GameScene.Get<GameManager>();
        int coins = gameManager.playerData.coins;

        PlayerActions.Press("Menu/ButtonSettings");
        // Five presses, then closing and reopening settings, then nine more leave the field
        // hidden. The count starts over when the window is closed, and the tenth press in a row
        // shows it.
        Presses(5);
        PlayerActions.Press("Settings/ButtonClose");
        PlayerActions.Press("Menu/ButtonSettings");
        Presses(9);
        Assert.False(GameScene.Shown("CheatController.cheatGo"));
        Presses(1);
        Assert.True(GameScene.Shown("CheatController.cheatGo"));

        // A code entered before the key closes the field and pays nothing.
        PlayerActions.Press("cheatGo/Code", "test-money");
        Assert.False(GameScene.Shown("CheatController.cheatGo"));
        Assert.Equal(coins, gameManager.playerData.coins);

        Presses(10);
        // The key typed in upper case is accepted, so the key check ignores case.
        PlayerActions.Press("cheatGo/Code", "TEST-KEY");
        Assert.True(GameScene.Shown("CheatController.cheatGo"));
        PlayerActions.Press("cheatGo/Code", "test-money");
        Assert.Equal(coins + 500000, gameManager.playerData.coins);
        Assert.Contains(ItemState.Closed, gameManager.playerData.weaponStates);

        Presses(10);
        PlayerActions.Press("cheatGo/Code", "test-knives");
        // After the knives code, only weapon 3 is still Closed.
        Assert.Equal(new[] { 3 }, gameManager.playerData.weaponStates.Select((s, i) => s == ItemState.Closed ? i : -1).Where(i => i >= 0));
    }
}
