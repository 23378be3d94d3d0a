/*
 * Plays the Meditation mode through the scene's input and collision hooks. A swipe releases the
 * knife, named trigger collisions replace its flight, and Wait advances game time so that delayed
 * scoring, game over and restart all happen. Play with true starts past the tutorial, whose last
 * stick still counts in the series; false starts on a fresh save where the first throw is guided.
 * Each test's folder is deleted in Dispose.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using static GameScene;

/// <summary>The core loop in the start mode (Meditation): throw, stick, score, game over and restart.</summary>
public class PlayTests : System.IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>
    /// These are the triggers sent so far to the tutorial hint animator; the last one is the hint
    /// now showing.
    /// </summary>
    static List<string> Hints()
    {
        return (List<string>)PlayerActions.Show("GuiManager.tutorAnim.triggers");
    }

    [Fact]
    public void ASwipeAndAStickAtTheRightAngleScoreAndTheBestIsSaved()
    {
        GameManager gm = Play(folder, true);
        // A new run from the menu; the best so far is a series of one such stick (the tutorial's).
        PlayerActions.Press("ButtonHome");
        PlayerActions.Press("Menu/ButtonPlay");
        Engine.Frame();
        Assert.Equal(GameState.GamePlay, gm.gameState);
        // The best of 2 is that single tutorial stick, because a stick through the turn zone adds
        // 2.
        Assert.Equal(2, gm.playerData.meditationMaxThrust);
        int coins = gm.playerData.coins;

        string knife = gm.GetCurrentWeapons().name;
        // A full stick needs the height trigger, then the turn zone, then the blade on the stump.
        // Through the turn zone each stick adds 2, so the series reads 2 and then 4.
        for (int stick = 1; stick <= 2; stick++)
        {
            Swipe();
            Assert.False(gm.GetCurrentKnifeRig().isKinematic);
            Collide(knife + "/HeightTrigger", "Stump");
            Collide(knife + "/TurnTrigger", "TurnZone");
            Collide(knife + "/Blade", "Stump");
            Assert.Equal(2 * stick, gm.GetActualNumberStat());
        }
        // After the second stick the knife sits kinematic in the stump until the next swipe.
        Assert.True(gm.GetCurrentKnifeRig().isKinematic);
        Assert.Equal(GameState.GamePlay, gm.gameState);

        // The current stat takes the series only after 2 s. The best and the coins, one per point
        // (4 here), are banked after a further 1.5 s.
        Wait(2f);
        Assert.Equal(4, gm.CurrentNumberStat);
        Wait(1.5f);
        Assert.Equal(4, gm.playerData.meditationMaxThrust);
        Assert.Equal(coins + 4, gm.playerData.coins);

        PlayerActions.Press("ButtonHome");
        // Restarting the scene on the same folder reloads the save, which shows that both values
        // were written to disk.
        GameScene.Start(folder);
        gm = GameScene.Get<GameManager>();
        Assert.Equal(4, gm.playerData.meditationMaxThrust);
        Assert.Equal(coins + 4, gm.playerData.coins);
    }

    [Fact]
    public void OnAFreshSaveOnlyASwipeAlongTheGuideThrowsTheFirstKnife()
    {
        GameManager gm = Play(folder, false);
        Assert.True(gm.playerData.firstSwipeKnife);
        Assert.Contains("full1", Hints());

        // A down-drag-up gesture off the guide leaves the knife held and keeps firstSwipeKnife
        // set.
        PlayerActions.Pointer("ClickDetector", "down", new Vector2(540, 300));
        PlayerActions.Pointer("ClickDetector", "drag", new Vector2(100, 1400));
        PlayerActions.Pointer("ClickDetector", "up", new Vector2(100, 1400));
        Engine.Frame();
        Assert.True(gm.GetCurrentKnifeRig().isKinematic);
        Assert.True(gm.playerData.firstSwipeKnife);

        Swipe();
        Assert.False(gm.GetCurrentKnifeRig().isKinematic);
        // The accepted throw sets the velocity to exactly (0, 90, 0) and clears firstSwipeKnife,
        // so the guide does not come back.
        Assert.Equal(new Vector3(0, 90, 0), gm.GetCurrentKnifeRig().velocity);
        Assert.False(gm.playerData.firstSwipeKnife);
    }

    [Fact]
    public void AWrongAngleTheGameOverTriggerTheHandleOrNoLandingEndTheRunAndItRestarts()
    {
        GameManager gm = Play(folder, true);
        // The tutorial's last stick is still in the series.
        int series = gm.GetActualNumberStat(), coins = gm.playerData.coins;
        string knife = gm.GetCurrentWeapons().name;
        Quaternion spawn = gm.GetCurrentWeapons().rotation;

        // Before the knife leaves the platform it is not armed: a collision changes nothing.
        Swipe();
        Collide(knife + "/Blade", "GameOverTrigger");
        Assert.Equal(GameState.GamePlay, gm.gameState);
        // Without the turn zone a stick counts 1, not 2.
        Collide(knife + "/HeightTrigger", "Stump");
        Collide(knife + "/Blade", "Stump");
        Assert.Equal(series + 1, gm.GetActualNumberStat());

        // Each row gives the knife part, what it hits, and the z-roll in degrees set just before
        // the hit: a blade landing upside down (180), the blade in the game-over trigger, and the
        // handle on the stump.
        string[][] endings =
        {
            new[] { "/Blade", "Stump", "180" },
            new[] { "/Blade", "GameOverTrigger", "0" },
            new[] { "/Handle", "Stump", "0" },
        };
        foreach (string[] ending in endings)
        {
            Swipe();
            Collide(knife + "/HeightTrigger", "Stump");
            // The roll is applied relative to the spawn rotation, so 0 means the upright pose.
            gm.GetCurrentWeapons().rotation = spawn * Quaternion.Euler(0, 0, float.Parse(ending[2]));
            Collide(knife + ending[0], ending[1]);
            Assert.Equal(GameState.GameOver, gm.gameState);
            // Game over lasts 0.75 s. The run then restarts with the knife back on the platform,
            // kinematic, and the series at 0.
            Wait(0.75f);
            Assert.Equal(GameState.GamePlay, gm.gameState);
            Assert.True(gm.GetCurrentKnifeRig().isKinematic);
            Assert.Equal(0, gm.GetActualNumberStat());
        }
        // The fall banked the series with its one stick more.
        Assert.Equal(series + 1, gm.playerData.meditationMaxThrust);
        Assert.Equal(coins + series + 1, gm.playerData.coins);

        // This swipe has no collision at all. Game over comes between 3.75 s and 4.25 s after the
        // throw, and the restart again takes 0.75 s.
        Swipe();
        Wait(3.75f);
        Assert.Equal(GameState.GamePlay, gm.gameState);
        Wait(0.5f);
        Assert.Equal(GameState.GameOver, gm.gameState);
        Wait(0.75f);
        Assert.Equal(GameState.GamePlay, gm.gameState);
    }

    [Fact]
    public void WithoutASwipeTheModeHintShowsAfterTheIdlePauseAndASwipeTakesItDown()
    {
        GameManager gm = Play(folder, true);
        // The idle pause counts from the last stick or a restart.
        PlayerActions.Press("ButtonRestart");
        // With no swipe, the hint appears between 4.75 s and 5.25 s after the restart, and it is
        // recorded in the mediationTutor flag.
        Wait(4.75f);
        Assert.DoesNotContain("mediation", Hints());
        Wait(0.5f);
        Assert.Equal("mediation", Hints()[Hints().Count - 1]);
        Assert.True(gm.playerData.mediationTutor);

        // A swipe sends the "default" trigger and clears mediationTutor.
        Swipe();
        Assert.Equal("default", Hints()[Hints().Count - 1]);
        Assert.False(gm.playerData.mediationTutor);
    }
}
