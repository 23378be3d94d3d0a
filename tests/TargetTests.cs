using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using static GameScene;

/// <summary>Target mode: zone points on the board, the chest freed by eight hits and paid on its burst, a miss and the restart.</summary>
public class TargetTests : System.IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>From a fresh save to play, then "next mode" three times from Meditation: Target.</summary>
    static GameManager PlayTarget(string folder)
    {
        Play(folder);
        for (int i = 0; i < 3; i++) PlayerActions.Press("NextMode");
        Engine.Frame();
        return GameScene.Get<GameManager>();
    }

    static bool Active(string path)
    {
        return PlayerActions.FindObject(path).activeSelf;
    }

    /// <summary>A throw whose flight ends <paramref name="below"/> units under the board's top, where its blade meets the board.</summary>
    static void Hit(GameManager gm, float below)
    {
        Transform knife = gm.GetCurrentWeapons();
        Swipe();
        PlayerActions.Collide(knife.name + "/HeightTrigger", "TargetSpawn");
        Transform board = PlayerActions.FindObject("TargetBoard").transform;
        knife.position = new Vector3(board.position.x, board.position.y - below, board.position.z);
        PlayerActions.Collide(knife.name + "/Blade", "TargetBoard");
        Engine.Frame();
    }

    [Fact]
    public void EachZoneAddsItsPointsAndTheTargetMovesForTheNextKnife()
    {
        GameManager gm = PlayTarget(folder);
        Assert.Equal(GameMode.Target, gm.GetGeneratorMode());
        Assert.True(GameScene.Shown("GuiManager.targetChest.gameObject"));
        Transform board = PlayerActions.FindObject("TargetBoard").transform;

        int total = 0;
        float height = 0;
        float[] depths = { 1f, 5f, 7f, 9.5f, 13f };
        int[] points = { 1, 2, 3, 4, 2 };
        for (int i = 0; i < depths.Length; i++)
        {
            Hit(gm, depths[i]);
            height = board.localPosition.y;
            total += points[i];
            Assert.Equal(total, gm.GetActualNumberStat());
            Assert.Equal(i + 1, gm.TargetAttempt);
            Wait(1.25f);
            Assert.True(gm.GetCurrentKnifeRig().isKinematic);
        }
        // The next knife came after a second and the target glided to a new height.
        Wait(1f);
        Assert.True(Mathf.Abs(board.localPosition.y - height) >= 5f);
        Assert.Equal(total, gm.CurrentNumberStat);
        Assert.Equal(GameState.GamePlay, gm.gameState);
    }

    [Fact]
    public void EightHitsFreeTheChestItsBurstPaysAndAMissEndsTheRunAndRebuildsIt()
    {
        GameManager gm = PlayTarget(folder);
        GameObject chest = PlayerActions.FindObject("TargetField/Chest");
        List<string> bars = (List<string>)PlayerActions.Show("TargetChestCounterControl.anim.triggers");
        int coins = gm.playerData.coins;

        for (int i = 0; i < 7; i++)
        {
            Hit(gm, 1f);
            Wait(1.25f);
        }
        Assert.Single(chest.GetComponents<HingeJoint>());
        Assert.True(Active("Canvas/GamePlay/TargetChest/Bars/Bar7"));
        Assert.False(Active("Canvas/GamePlay/TargetChest/Bars/Bar8"));

        Hit(gm, 1f);
        Assert.Empty(chest.GetComponents<HingeJoint>());
        Assert.Contains("fullPrize", bars);
        Assert.Equal("8", bars[bars.Count - 1]);

        // It falls onto the game-over floor: the burst pays chestCost (50) once the coins have flown.
        PlayerActions.Collide("TargetField/Chest", "GameOverTrigger");
        Assert.False(chest.GetComponent<Renderer>().enabled);
        Assert.True(Active("Chest/ChestParts"));
        Assert.Equal(coins, gm.playerData.coins);
        Wait(2.5f);
        Assert.Equal(coins + 50, gm.playerData.coins);
        PlayerActions.Collide("TargetField/Chest", "GameOverTrigger");
        Wait(2.5f);
        Assert.Equal(coins + 50, gm.playerData.coins);
        // The counter starts again after the eighth hit.
        Assert.Equal(0, gm.TargetAttempt);
        Assert.False(Active("Canvas/GamePlay/TargetChest/Bars/Bar1"));

        // A miss: the knife reaches the game-over floor; the run ends, the best is kept, the chest is rebuilt.
        Swipe();
        string knife = gm.GetCurrentWeapons().name;
        PlayerActions.Collide(knife + "/HeightTrigger", "TargetSpawn");
        PlayerActions.Collide(knife + "/Blade", "GameOverTrigger");
        Engine.Frame();
        Assert.Equal(GameState.GameOver, gm.gameState);
        Assert.Equal(8, gm.playerData.targetMaxCombo);
        Wait(0.75f);
        Assert.Equal(GameState.GamePlay, gm.gameState);
        Assert.Equal(0, gm.GetActualNumberStat());
        Assert.Equal(2, chest.GetComponents<HingeJoint>().Length);
        Assert.True(chest.GetComponent<Renderer>().enabled);
        Assert.False(chest.GetComponent<Rigidbody>().isKinematic);
    }
}
