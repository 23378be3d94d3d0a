/*
 * Drives Boom mode by playing the scene. A throw is a swipe plus two collisions. A lost throw hits
 * the game-over trigger and spends one attempt, and each attempt left shows as an enabled bar.
 * Exploding the dynamite wins the round, and the win window opens after a delay. Dispose removes
 * the video-availability handler that some tests install, then deletes the save folder.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static GameScene;

/// <summary>Boom mode: the dynamite wins a round, game overs spend attempts, rockets and the purchases.</summary>
public class BoomTests : System.IDisposable
{
    /// <summary>
    /// The product ids behind the purchase buttons. A test marks one paid with StandInStore to let
    /// that purchase go through.
    /// </summary>
    const string Attempts = "com.velsazo.flippyknife.boomattempts1";
    const string Rockets = "com.velsazo.flippyknife.boomrockets";

    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        // The handler map outlives the test, so a handler left in it would report a loaded video
        // to the next test.
        AndroidJavaObject.Handlers.Remove("hasVideoAds");
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>From a fresh save to play, then the mode arrow back from Meditation: Boom.</summary>
    static GameManager Boom(string folder, int level = 0)
    {
        Play(folder);
        Engine.Frame();
        GameManager gm = GameScene.Get<GameManager>();
        // Set before the arrow press so the mode opens on this level. The tests then address the
        // objects under BoomLevels/Level0, Level1 or Level2 to match.
        gm.playerDataU7.boomLevel = level;
        PlayerActions.Press("PrevMode");
        Engine.Frame();
        Assert.Equal(GameMode.Boom, gm.GetGeneratorMode());
        return gm;
    }

    /// <summary>A swipe up, the knife leaves the spawn platform, then its blade meets the target.</summary>
    static void Throw(GameManager gm, string target)
    {
        string knife = gm.GetCurrentWeapons().name;
        GameScene.Swipe();
        // HeightTrigger meeting BoomSpawn marks the knife as off the spawn platform before the
        // blade's collision counts.
        PlayerActions.Collide(knife + "/HeightTrigger", "BoomSpawn");
        PlayerActions.Collide(knife + "/Blade", target);
        // One frame lets the game handle the blade's collision before the caller checks anything.
        Engine.Frame();
    }

    static bool Shown(string window)
    {
        return GameScene.Shown("BoomGeneration." + window);
    }

    static bool Exited(string window)
    {
        // Windows close through an exit animator trigger, so closing is checked as that trigger
        // having fired, not as the object turning inactive.
        return ((GameObject)PlayerActions.Show("BoomGeneration." + window)).GetComponent<Animator>().triggers.Contains("exit");
    }

    static int Bars()
    {
        // Counts only the enabled bars, one per attempt left: three at the start, six with the
        // attempts purchase.
        return ((Image[])PlayerActions.Show("BoomAttemptCounter.bars")).Count(b => b.enabled);
    }

    static void LoseAttempts(GameManager gm, int count)
    {
        for (int i = 0; i < count; i++)
        {
            Throw(gm, "BoomGameOverTrigger");
            // One second after each lost throw lets the attempt be spent and the knife reset
            // before the next swipe.
            Wait(1f);
        }
    }

    [Fact]
    public void ExplodingTheDynamiteWinsTheRoundPaysAndTheSavedLevelAdvances()
    {
        GameManager gm = Boom(folder);
        Assert.Equal(0, gm.playerDataU7.boomLevel);
        // A fresh level starts with three attempts and three bars.
        Assert.Equal(3, gm.BoomAttempt);
        Assert.Equal(3, Bars());
        int coins = gm.playerData.coins;

        // A stick breaks the shelf by the knife's weight and scores; the knife comes back.
        Throw(gm, "BoomLevels/Level0/Shelf/Full");
        Assert.True(PlayerActions.FindObject("BoomLevels/Level0/Shelf/Broked").activeSelf);
        // 1.5 seconds lets the shelf hit score 10 and brings the knife back kinematic, ready for
        // the next throw.
        Wait(1.5f);
        Assert.Equal(10, gm.GetActualNumberStat());
        Assert.True(gm.GetCurrentKnifeRig().isKinematic);

        Throw(gm, "BoomLevels/Level0/BoomDynamite/Explosion");
        // The win window is hidden 0.75 seconds after the explosion but shown after 1.25 seconds,
        // so it opens on a delay within that span.
        Wait(0.75f);
        Assert.False(Shown("winRoundWindow"));
        Wait(0.5f);
        Assert.True(Shown("winRoundWindow"));
        Assert.True(PlayerActions.FindObject("BoomLevels/Level0/Shelf/Crached").activeSelf);
        Wait(0.5f);
        // The counter rises from 10 to 20 with the dynamite, and the win spends no attempt.
        int reward = gm.GetActualNumberStat();
        Assert.Equal(20, reward);
        Assert.Equal(3, gm.BoomAttempt);

        // Next pays the 20 coins, saves level 1, fires the window's exit, and swaps Level0 for
        // Level1.
        Assert.True(PlayerActions.Press("WinRound/ButtonNext"));
        Engine.Frame();
        Assert.Equal(coins + reward, gm.playerData.coins);
        Assert.Equal(1, gm.playerDataU7.boomLevel);
        Assert.True(Exited("winRoundWindow"));
        Assert.False(PlayerActions.FindObject("BoomLevels/Level0").activeSelf);
        Assert.True(PlayerActions.FindObject("BoomLevels/Level1").activeSelf);

        PlayerActions.Press("ButtonHome");
        GameScene.Start(folder);
        gm = GameScene.Get<GameManager>();
        Assert.Equal(1, gm.playerDataU7.boomLevel);
        Assert.Equal(coins + reward, gm.playerData.coins);
    }

    [Fact]
    public void ThreeGameOversLoseTheLevelAndARefusedPurchaseChangesNothing()
    {
        GameManager gm = Boom(folder);
        // Two lost throws leave one attempt and one bar, and the purchase window waits for the
        // last attempt.
        LoseAttempts(gm, 2);
        Assert.Equal(1, gm.BoomAttempt);
        Assert.Equal(1, Bars());
        Assert.False(Shown("gameOverWindowIAP"));

        LoseAttempts(gm, 1);
        Assert.Equal(0, gm.BoomAttempt);
        Assert.True(Shown("gameOverWindowIAP"));
        // With no attempt left the knife is hidden until a restart.
        Assert.False(gm.GetCurrentWeapons().gameObject.activeSelf);

        // The attempts product is not marked paid, so attemptsPower stays false, no attempts come
        // back and the window stays open.
        Assert.True(PlayerActions.Press("GameOverIAP/ButtonFullAmmo"));
        Wait(0.5f);
        Assert.False(gm.playerDataU7.attemptsPower);
        Assert.Equal(0, gm.BoomAttempt);
        Assert.False(Exited("gameOverWindowIAP"));

        // Restart fires the exit, gives back three attempts, keeps level 0 and shows the knife
        // again.
        Assert.True(PlayerActions.Press("GameOverIAP/ButtonRestart"));
        Engine.Frame();
        Assert.True(Exited("gameOverWindowIAP"));
        Assert.Equal(3, gm.BoomAttempt);
        Assert.Equal(0, gm.playerDataU7.boomLevel);
        Assert.True(gm.GetCurrentWeapons().gameObject.activeSelf);
    }

    [Fact]
    public void WithTheAttemptsPurchaseSixGameOversLoseAndRestartClosesTheWindowShown()
    {
        GameManager gm = Boom(folder);
        LoseAttempts(gm, 3);
        Assert.True(Shown("gameOverWindowIAP"));

        // Once the product is marked paid, the same button sets attemptsPower, closes the window
        // and raises both the count and the bars to six.
        StandInStore.MarkPaid(Attempts);
        Assert.True(PlayerActions.Press("GameOverIAP/ButtonFullAmmo"));
        Wait(0.5f);
        Assert.True(gm.playerDataU7.attemptsPower);
        Assert.True(Exited("gameOverWindowIAP"));
        Assert.Equal(6, gm.BoomAttempt);
        Assert.Equal(6, Bars());

        // With attemptsPower owned, the last lost attempt opens the plain gameOverWindow, and its
        // Restart refills to six, not three.
        LoseAttempts(gm, 6);
        Assert.Equal(0, gm.BoomAttempt);
        Assert.True(Shown("gameOverWindow"));
        Assert.True(PlayerActions.Press("GameOver/ButtonRestart"));
        Engine.Frame();
        Assert.True(Exited("gameOverWindow"));
        Assert.Equal(6, gm.BoomAttempt);
    }

    [Fact]
    public void AGameOverAfterTheDynamiteIsLitSpendsNoAttempt()
    {
        GameManager gm = Boom(folder);
        LoseAttempts(gm, 2);

        // The blade meets the game-over trigger after the dynamite is lit, yet BoomAttempt stays
        // at 1 and the win window shows instead of the purchase window.
        Throw(gm, "BoomLevels/Level0/BoomDynamite/Explosion");
        PlayerActions.Collide(gm.GetCurrentWeapons().name + "/Blade", "BoomGameOverTrigger");
        Wait(2f);
        Assert.Equal(1, gm.BoomAttempt);
        Assert.True(Shown("winRoundWindow"));
        Assert.False(Shown("gameOverWindowIAP"));
    }

    [Fact]
    public void TheLastKnifeFallingOntoTheDynamiteWinsWithNoLoseWindow()
    {
        GameManager gm = Boom(folder);
        LoseAttempts(gm, 2);

        // The third lost throw spends the last attempt and leaves 0. The knife then falling onto
        // the dynamite still wins, with no purchase window.
        Throw(gm, "BoomGameOverTrigger");
        PlayerActions.Collide(gm.GetCurrentWeapons().name + "/Blade", "BoomLevels/Level0/BoomDynamite/Explosion");
        Wait(3f);
        Assert.Equal(0, gm.BoomAttempt);
        Assert.True(Shown("winRoundWindow"));
        Assert.False(Shown("gameOverWindowIAP"));
    }

    [Fact]
    public void TheLastLevelShowsOnlyTheBattleWindowAndItsRewardLiftsTheFade()
    {
        // On level 2 the explosion opens winBattleWindow and never winRoundWindow.
        GameManager gm = Boom(folder, 2);
        Throw(gm, "BoomLevels/Level2/BoomDynamite/Explosion");
        Wait(2f);
        Assert.True(Shown("winBattleWindow"));
        Assert.False(Shown("winRoundWindow"));

        Assert.True(PlayerActions.Press("WinBattle/ButtonTakeReward"));
        // Taking the battle reward leaves the GUI's fadeStatus at 0.
        Assert.Equal(0, PlayerActions.Show("GuiManager.fadeStatus"));
    }

    [Fact]
    public void ARocketBreaksTheShelvesAndSpendsARocket()
    {
        GameManager gm = Boom(folder);
        // With rockets not marked paid, Buy leaves the count at 0 and the window open.
        Assert.True(PlayerActions.Press("BoomRoot/ButtonBuyRockets"));
        Assert.True(PlayerActions.Press("BuyRockets/ButtonBuy"));
        Wait(0.5f);
        Assert.Equal(0, gm.playerDataU7.boomRocketsCount);
        Assert.False(Exited("buyRocketWindowGo"));

        StandInStore.MarkPaid(Rockets);
        Assert.True(PlayerActions.Press("BuyRockets/ButtonBuy"));
        Wait(0.5f);
        // The paid pack gives four rockets and closes the window.
        Assert.Equal(4, gm.playerDataU7.boomRocketsCount);
        Assert.True(Exited("buyRocketWindowGo"));

        // A press and release at the same screen point launch a rocket. The shelf is still Full
        // 1.5 seconds later; Rocket3's collision breaks it, hides the rocket and leaves three.
        PlayerActions.Pointer("BoomRoot/Rockets", "down", new Vector2(900, 300));
        PlayerActions.Pointer("BoomRoot/Rockets", "up", new Vector2(900, 300));
        Wait(1.5f);
        Assert.True(PlayerActions.FindObject("BoomLevels/Level0/Shelf/Full").activeSelf);
        PlayerActions.Collide("BoomRoot/Rockets/Rocket3", "BoomLevels/Level0/Shelf/Full");
        Engine.Frame();
        Assert.True(PlayerActions.FindObject("BoomLevels/Level0/Shelf/Broked").activeSelf);
        Assert.False(PlayerActions.FindObject("BoomRoot/Rockets/Rocket3").activeSelf);
        Assert.Equal(3, gm.playerDataU7.boomRocketsCount);
    }

    [Fact]
    public void AVideoDoublesThePayAndTheLastLevelGivesAKnifeAndStartsOver()
    {
        // Reports a loaded rewarded video, so the win window offers the video button with its
        // doubled pay.
        AndroidJavaObject.Handlers["hasVideoAds"] = a => AdNetwork.RewardedVideoLoaded;
        GameManager gm = Boom(folder, 1);
        int coins = gm.playerData.coins;
        Throw(gm, "BoomLevels/Level1/Shelf/Full");
        Wait(1.5f);
        Throw(gm, "BoomLevels/Level1/BoomDynamite/Explosion");
        Wait(2f);
        // The level 1 win shows 20 coins, and 40 for the video.
        Assert.Equal("20", ((Text)PlayerActions.Show("BoomGeneration.rewardCount")).text);
        Assert.Equal("40", ((Text)PlayerActions.Show("BoomGeneration.adsRewardCount")).text);
        Assert.True(PlayerActions.Press("WinRound/ButtonNextAds"));
        // Three frames let the video pay out 40 and move the saved level to 2.
        Engine.Frames(3);
        Assert.Equal(coins + 40, gm.playerData.coins);
        Assert.Equal(2, gm.playerDataU7.boomLevel);

        Throw(gm, "BoomLevels/Level2/BoomDynamite/Explosion");
        Wait(2f);
        Assert.True(Shown("winBattleWindow"));
        Assert.True(PlayerActions.Press("WinBattle/ButtonTakeReward"));
        Engine.Frame();
        // Taking the last level's battle reward sets the level back to 0. The prize is a knife
        // rather than coins, so the balance is unchanged.
        Assert.Equal(0, gm.playerDataU7.boomLevel);
        Assert.True(Exited("winBattleWindow"));
        PrizeParams prize = (PrizeParams)PlayerActions.Show("RewardWindow.rewardPrizeParams");
        Assert.Equal(PrizeType.Knife, prize.prizeType);
        Assert.True(GameScene.Shown("RewardWindow.weaponGo"));
        Assert.Equal(coins + 40, gm.playerData.coins);

        // No knife left to win: the last level, played again from the menu, pays its coins.
        Assert.True(PlayerActions.Press("rewardWindowGo/GetGift"));
        // Four seconds let the gift finish and the prize's weapons window open.
        Wait(4f);
        // The shop the prize opened closes back to the menu.
        Assert.True(PlayerActions.Press("Weapons/ButtonClose"));
        // The level is set back to 2, and every closed weapon that is not a donate weapon is
        // opened below. With no knife left to give, the battle prize becomes 500 coins.
        gm.playerDataU7.boomLevel = 2;
        Assert.True(PlayerActions.Press("ButtonPlay"));
        Engine.Frame();
        // The balance is read after play starts, so the 500 is checked against it.
        coins = gm.playerData.coins;
        foreach (ShopItem item in ((ShopItems)PlayerActions.Show("ShopManager.shopData")).GetAllClosedNonDonateWeapons()) item.state = ItemState.Open;
        Throw(gm, "BoomLevels/Level2/BoomDynamite/Explosion");
        Wait(2f);
        Assert.True(PlayerActions.Press("WinBattle/ButtonTakeReward"));
        Assert.Equal("500", PlayerActions.Show("RewardWindow.coinsAmountText.text"));
        Assert.True(PlayerActions.Press("rewardWindowGo/GetGift"));
        Wait(4f);
        Assert.Equal(coins + 500, gm.playerData.coins);
    }

    [Fact]
    public void TheMachineGunReloadsAndAfterAVideoShootsTheShelves()
    {
        AndroidJavaObject.Handlers["hasVideoAds"] = a => AdNetwork.RewardedVideoLoaded;
        Boom(folder);
        // A tap before the gun is ready shows no video. After five seconds the animator has its
        // Ready trigger, and the next tap shows the rewarded video for the BoomMachineGun
        // placement.
        PlayerActions.Pointer("BoomRoot/MachineGun", "up", new Vector2(540, 900));
        Assert.Empty(AdNetwork.Shown);
        Wait(5f);
        Assert.Contains("Ready", ((Animator)PlayerActions.Show("MachineGunControl.animator")).triggers);
        PlayerActions.Pointer("BoomRoot/MachineGun", "up", new Vector2(540, 900));
        Assert.Equal(new[] { "rewarded:BoomMachineGun" }, AdNetwork.Shown);
        Wait(2.25f);
        // The shelf is still Full 2.25 seconds after the video and broken half a second later, so
        // the shooting lands within that span.
        Assert.True(PlayerActions.FindObject("BoomLevels/Level0/Shelf/Full").activeSelf);
        Wait(0.5f);
        Assert.True(PlayerActions.FindObject("BoomLevels/Level0/Shelf/Broked").activeSelf);
    }
}
