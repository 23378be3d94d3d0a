using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameScene;

/// <summary>Switching modes, and the Meditation and Endless modes: combo bars and golden rush, golden bag and the saved run.</summary>
public class ModeTests : System.IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        AndroidJavaObject.Handlers.Remove("hasVideoAds");
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    static GameMode Mode()
    {
        return GameScene.Get<Generator>().mode;
    }

    /// <summary>How many bars of a counter the player sees lit.</summary>
    static int Bars(string counter)
    {
        return PlayerActions.FindObject(counter + "/Bars").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf);
    }

    static void StickOnStump(string knife)
    {
        Swipe();
        PlayerActions.Collide(knife + "/HeightTrigger", "Stump");
        PlayerActions.Collide(knife + "/Blade", "Stump");
        Engine.Frame();
    }

    /// <summary>A throw onto the nearest platform ahead: the knife lands there (the physics' part) and its blade hits it.</summary>
    static Transform StickOnNextPlatform(Transform knife)
    {
        Transform next = PlayerActions.FindObject("Generator/Endless").transform.Cast<Transform>()
            .Append(PlayerActions.FindObject("EndlessNotRandom/TV").transform)
            .Where(t => t.gameObject.activeSelf && t.position.x > knife.position.x + 1)
            .OrderBy(t => t.position.x).First();
        Transform hit = next.GetComponent<Collider>() != null ? next : next.GetChild(0);
        Swipe();
        string path = next.parent.name + "/" + next.name;
        PlayerActions.Collide(knife.name + "/HeightTrigger", path);
        knife.position = hit.position;
        PlayerActions.Collide(knife.name + "/Blade", hit == next ? path : path + "/" + hit.name);
        Engine.Frame();
        return next;
    }

    [Fact]
    public void TheModeButtonsLandInTheModeTheCodeMapsAndRebuildTheField()
    {
        GameManager gm = Play(folder, true);
        Assert.Equal(GameMode.Meditation, Mode());

        GameMode[] next = { GameMode.Endless, GameMode.Trees, GameMode.Target, GameMode.Race, GameMode.Fight, GameMode.Boom, GameMode.Meditation };
        foreach (GameMode mode in next)
        {
            PlayerActions.Press("NextMode");
            Assert.Equal(mode, Mode());
        }
        GameMode[] previous = { GameMode.Boom, GameMode.Fight, GameMode.Race, GameMode.Target, GameMode.Trees, GameMode.Endless, GameMode.Meditation };
        foreach (GameMode mode in previous)
        {
            PlayerActions.Press("PrevMode");
            Assert.Equal(mode, Mode());
        }
        // Meditation: the stump and its combo bars.
        Assert.True(PlayerActions.FindObject("Stump").activeInHierarchy);
        Assert.False(PlayerActions.FindObject("Generator/Endless").activeSelf);
        Assert.True(PlayerActions.FindObject("Canvas/ZenCombo").activeSelf);
        Assert.Equal(PlayerActions.FindObject("Stump").transform.position, gm.GetCurrentWeapons().position);

        // Endless: its platforms, the knife on the first one, the golden bag counter, its mode labels.
        PlayerActions.Press("NextMode");
        Assert.False(PlayerActions.FindObject("Stump").activeInHierarchy);
        Transform endless = PlayerActions.FindObject("Generator/Endless").transform;
        Assert.True(endless.gameObject.activeSelf);
        Assert.Contains(endless.Cast<Transform>(), t => t.gameObject.activeSelf && t.position.x == gm.GetCurrentWeapons().position.x);
        Assert.False(PlayerActions.FindObject("Canvas/ZenCombo").activeSelf);
        Assert.True(PlayerActions.FindObject("Canvas/GamePlay/EndlessPrize").activeSelf);
        Assert.Equal(LocalizationManager.Instance.GetTextByKey("g_mod3"), PlayerActions.Show("GuiManager.nextModeButtonText.text"));
        Assert.Equal(GameState.GamePlay, gm.gameState);
    }

    [Fact]
    public void InEndlessSticksUpToTheGoldenBagPayItsPrizeAndTheRunSurvivesAReload()
    {
        GameManager gm = Play(folder, true);
        PlayerActions.Press("NextMode");
        Transform knife = gm.GetCurrentWeapons();
        int coins = gm.playerData.coins;

        // Every fifth platform from the start one carries the golden bag; the counter fills on the way.
        for (int i = 1; i < 5; i++)
        {
            StickOnNextPlatform(knife);
            Assert.Equal(GameState.GamePlay, gm.gameState);
            Assert.Equal(i, Bars("Canvas/GamePlay/EndlessPrize"));
        }
        StickOnNextPlatform(knife);
        Assert.Equal(5, Bars("Canvas/GamePlay/EndlessPrize"));
        Assert.Equal(1, gm.playerDataU2.goldenBagCount);
        Assert.Equal(coins, gm.playerData.coins);
        Wait(2.5f);
        Assert.Equal(coins + 50, gm.playerData.coins);
        Assert.Equal(0, Bars("Canvas/GamePlay/EndlessPrize"));
        Transform last = StickOnNextPlatform(knife);
        Assert.Equal(1, Bars("Canvas/GamePlay/EndlessPrize"));
        // The run is saved anew only once the knife stands on another platform than the one saved last.
        while (last.name == gm.playerData.lastEndlessThrustedPlatformName) last = StickOnNextPlatform(knife);

        PlayerActions.Press("ButtonHome");
        Vector3 lastPos = knife.position;
        int toBag = Bars("Canvas/GamePlay/EndlessPrize");
        GameScene.Start(folder);
        gm = GameScene.Get<GameManager>();
        Assert.Equal(coins + 50, gm.playerData.coins);
        // The returning player's daily prize comes first.
        GameScene.TakeDailyPrizeAndPlay();
        Assert.True(PlayerActions.Press("NextMode"));
        Assert.Equal(GameMode.Endless, Mode());
        Assert.Equal(lastPos, gm.GetCurrentWeapons().position);
        Assert.Equal(toBag, Bars("Canvas/GamePlay/EndlessPrize"));
    }

    [Fact]
    public void InEndlessTwoQuickSticksLeaveTheViewOnTheKnifeAfterTheLookAheadButton()
    {
        Transform knife = Play(folder, true).GetCurrentWeapons();
        PlayerActions.Press("NextMode");
        Transform rig = GameScene.Get<CameraControl>().transform.parent;

        // The second stick comes while the view still follows the first; the first's move ends
        // while the second's runs, then the player looks ahead and lets go.
        StickOnNextPlatform(knife);
        Engine.Frames(20);
        StickOnNextPlatform(knife);
        float followed = knife.position.x;
        Engine.Frames(45);
        Assert.True(PlayerActions.Press("ArrowLeft/MoveDown"));
        Engine.Frames(10);
        Assert.True(PlayerActions.Press("ArrowLeft/MoveUp"));
        Wait(3f);
        // The slide back ends a frame short of its curve's end, so the view stops near the knife.
        Assert.InRange(rig.position.x, followed + 19, followed + 22);
    }

    [Fact]
    public void AGoldenRushGoneWithItsSceneIsNotCalledOnAModeSwitch()
    {
        Play(folder, true);
        GoldenRushControl rush = GameScene.Get<GoldenRushControl>();
        List<string> triggers = rush.GetComponent<Animator>().triggers;
        Object.Destroy(rush.gameObject);
        Engine.Frame();
        triggers.Clear();

        PlayerActions.Press("NextMode");
        Assert.DoesNotContain("reset", triggers);
    }

    [Fact]
    public void InMeditationEightSticksStartTheGoldenRushAFallResetsTheBarsAndTheDetonatorStartsItAtOnce()
    {
        AndroidJavaObject.Handlers["hasVideoAds"] = a => AdNetwork.RewardedVideoLoaded;
        GameManager gm = Play(folder, true);
        string knife = gm.GetCurrentWeapons().name;
        GameObject rushParticles = PlayerActions.FindObject(knife + "/GoldenRush");
        List<string> rush = (List<string>)PlayerActions.Show("GoldenRushControl.anim.triggers");

        // The tutorial's last stick lit the first bar.
        for (int i = Bars("Canvas/ZenCombo") + 1; i <= 7; i++)
        {
            StickOnStump(knife);
            Assert.Equal(i, Bars("Canvas/ZenCombo"));
        }
        Assert.False(gm.InZenCombo());
        StickOnStump(knife);
        Assert.True(gm.InZenCombo());
        Assert.Equal(8, Bars("Canvas/ZenCombo"));
        Assert.Contains("enter", rush);
        Assert.True(rushParticles.activeSelf);
        Wait(1f);
        Assert.Equal(7, Bars("Canvas/ZenCombo"));

        Swipe();
        PlayerActions.Collide(knife + "/HeightTrigger", "Stump");
        PlayerActions.Collide(knife + "/Blade", "GameOverTrigger");
        Assert.Equal(GameState.GameOver, gm.gameState);
        Assert.False(gm.InZenCombo());
        Assert.False(rushParticles.activeSelf);
        Wait(0.75f);
        Assert.Equal(GameState.GamePlay, gm.gameState);
        Assert.Equal(0, Bars("Canvas/ZenCombo"));

        // The detonator arms after its first reload, which starts when Meditation is entered after the first-run tutorial;
        // a tap on it brings the rush two seconds later, and it does not drain.
        Assert.True(PlayerActions.Press("NextMode"));
        Assert.True(PlayerActions.Press("PrevMode"));
        Wait(5f);
        PlayerActions.Pointer("MeditationBg/Detonator", "up", new Vector2(500, 500));
        Wait(1.75f);
        Assert.False(gm.InZenCombo());
        Wait(0.5f);
        Assert.True(gm.InZenCombo());
        Wait(2f);
        Assert.Equal(8, Bars("Canvas/ZenCombo"));
    }

    [Fact]
    public void InEndlessTheWheelsScissorsCutItsRopeForAVideoAndTheWheelComesBackWholeWhenPlacedAgain()
    {
        AndroidJavaObject.Handlers["hasVideoAds"] = a => AdNetwork.RewardedVideoLoaded;
        Transform knife = Play(folder, true).GetCurrentWeapons();
        PlayerActions.Press("NextMode");
        Assert.True(PlayerActions.FindObject("EndlessStuff/Wheel").activeSelf);
        GameObject joint = PlayerActions.FindObject("EndlessStuff/Wheel/Scissors/RopeJoint");

        PlayerActions.Pointer("EndlessStuff/Wheel/Scissors", "up", new Vector2(500, 500));
        Assert.True(PlayerActions.FindObject("EndlessStuff/Wheel/Scissors/ScissorsBuyWindow").activeSelf);
        Assert.True(PlayerActions.Press("Wheel/Scissors/ScissorsBuyWindow/ButtonAds"));
        Wait(0.5f);
        Assert.Null(joint.GetComponent<FixedJoint>());

        // The knife climbs on until the wheel, left behind, is placed ahead again.
        Transform wheel = PlayerActions.FindObject("EndlessStuff/Wheel").transform;
        float x = wheel.position.x;
        for (int i = 0; i < 20 && wheel.position.x == x; i++) StickOnNextPlatform(knife);
        Assert.NotEqual(x, wheel.position.x);
        Assert.True(wheel.gameObject.activeSelf);
        Assert.NotNull(joint.GetComponent<FixedJoint>());
    }
}
