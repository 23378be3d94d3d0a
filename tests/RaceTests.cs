/*
 * Plays the Race mode, where platforms are laid out left to right. Each stick moves the knife onto
 * the platform it hit and changes the knife by index. Helpers enter Race by pressing NextMode four
 * times. They read the track from the active platforms under RaceGeneration. They make a stick by
 * moving the knife onto the platform between the height-trigger and blade collisions. Restarting
 * the scene on the same folder checks what the race keeps. Casks and the Mario block come from
 * randomly drawn pools, so StickUntil keeps sticking forward until one appears.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static GameScene;

/// <summary>Race mode: the track, the knife that climbs with each stick, lives, saving the knife and the scissors.</summary>
public class RaceTests : System.IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        // One test installs a handler that answers the hasVideoAds query; removing it keeps it
        // from carrying into later tests.
        AndroidJavaObject.Handlers.Remove("hasVideoAds");
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>From a fresh save to Race: consent, disclaimer, tutorial done, then "next mode" four times from Meditation.</summary>
    /// <summary>Plays Race from a fresh start; a negative knife counts back from the last one.</summary>
    static GameManager PlayRace(string folder, int knife = 0, bool tutor = false, bool sound = true)
    {
        Play(folder);
        Engine.Frame();
        GameManager gm = GameScene.Get<GameManager>();
        // The tutorial and sound flags are set before switching modes, so Race starts with them.
        gm.playerDataU2.raceTutor = tutor;
        gm.playerDataU1.sound = sound;
        // A negative index wraps from the end. With N = 100 knives, -2 gives (-2 + 100) % 100 =
        // 98, the second to last. A value of 0 keeps the saved index.
        if (knife != 0) gm.playerDataU2.raceWeaponsIndex = (knife + gm.GetAllWeaponsCount()) % gm.GetAllWeaponsCount();
        for (int i = 0; i < 4; i++)
        {
            PlayerActions.Press("NextMode");
            Engine.Frame();
        }
        Assert.Equal(GameMode.Race, gm.GetGeneratorMode());
        return gm;
    }

    /// <summary>The game started again on the save: the returning player's daily prize taken, play, then Race.</summary>
    static GameManager RaceAgain(string folder)
    {
        GameScene.Start(folder);
        GameScene.TakeDailyPrizeAndPlay();
        for (int i = 0; i < 4; i++) PlayerActions.Press("NextMode");
        GameManager gm = GameScene.Get<GameManager>();
        Assert.Equal(GameMode.Race, gm.GetGeneratorMode());
        return gm;
    }

    /// <summary>The platforms laid out on the track, left to right.</summary>
    static List<Transform> Track()
    {
        Transform race = PlayerActions.FindObject("RaceGeneration/Race").transform;
        Transform notRandom = PlayerActions.FindObject("RaceGeneration/RaceNotRandom").transform;
        // Only active children that carry PlatformControl count. Sorting by x makes index 0 the
        // leftmost platform.
        return race.Cast<Transform>().Concat(notRandom.Cast<Transform>())
            .Where(t => t.gameObject.activeSelf && t.GetComponent<PlatformControl>() != null)
            .OrderBy(t => t.position.x).ToList();
    }

    /// <summary>The n-th platform ahead of the knife.</summary>
    static Transform Ahead(GameManager gm, int n)
    {
        // Only platforms strictly to the right of the knife count, so the one it stands on is left
        // out; n starts at 1.
        return Track().Where(t => t.position.x > gm.GetCurrentWeapons().position.x).ElementAt(n - 1);
    }

    /// <summary>A throw that lands blade first on a platform; the knife is carried there as the physics would.</summary>
    static void Stick(GameManager gm, Transform platform)
    {
        Swipe();
        Transform knife = gm.GetCurrentWeapons();
        PlayerActions.Collide(knife.name + "/HeightTrigger", platform.name);
        // Moving the knife before the blade hit replaces the flight, so the game reads the landing
        // spot from the knife's position.
        knife.position = platform.position;
        // The blade must hit the platform's Top child. Three frames of 0.25 s then let the stick
        // be processed.
        PlayerActions.Collide(knife.name + "/Blade", platform.name + "/Top");
        Engine.Frames(3, 0.25f);
    }

    /// <summary>A throw that falls past the platforms; the run restarts after half a second.</summary>
    static void Fall(GameManager gm)
    {
        Swipe();
        Transform knife = gm.GetCurrentWeapons();
        // Passing above the next platform and then hitting the game-over trigger is a fall.
        PlayerActions.Collide(knife.name + "/HeightTrigger", Ahead(gm, 1).name);
        PlayerActions.Collide(knife.name + "/Blade", "GameOverTrigger");
        Engine.Frame();
        Assert.Equal(GameState.GameOver, gm.gameState);
        Engine.Frames(3, 0.25f);
        Assert.Equal(GameState.GamePlay, gm.gameState);
    }

    /// <summary>
    /// This counts the active bars under RaceLives/Bars, which are the lives shown on screen.
    /// </summary>
    static int LifeBars()
    {
        return PlayerActions.FindObject("RaceLives/Bars").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf);
    }

    [Fact]
    public void SticksAlongTheTrackAdvanceTheRaceAndChangeTheKnifeAndTheRaceIsKept()
    {
        GameManager gm = PlayRace(folder);
        // The race starts on RaceTarget, the leftmost platform, with Knife0 standing on it.
        Assert.Equal("RaceTarget", Track()[0].name);
        Assert.Equal("Knife0", gm.GetCurrentWeapons().name);
        Assert.Equal(Track()[0].position, gm.GetCurrentWeapons().position);

        Transform next = Ahead(gm, 1);
        Stick(gm, next);
        // One platform ahead advances the knife index by one, and the knife ends on that platform.
        Assert.Equal(1, gm.RaceWeaponIndex);
        Assert.Equal("Knife1", gm.GetCurrentWeapons().name);
        Assert.Equal(next.position, gm.GetCurrentWeapons().position);

        // Over the next platform: both count.
        next = Ahead(gm, 2);
        // Skipping a platform adds the skipped one too: index 1 + 2 = 3, and raceTotalObjects
        // reaches 3.
        Stick(gm, next);
        Assert.Equal(3, gm.RaceWeaponIndex);
        Assert.Equal("Knife3", gm.GetCurrentWeapons().name);
        Assert.Equal(3, gm.playerDataU2.raceTotalObjects);
        Vector3 reached = next.position;

        PlayerActions.Press("ButtonHome");
        // After a restart the saved race puts the reached knife back at the reached position.
        gm = RaceAgain(folder);
        Assert.Equal("Knife3", gm.GetCurrentWeapons().name);
        Assert.Equal(reached, gm.GetCurrentWeapons().position);
    }

    [Fact]
    public void AKeptRaceRestoresTheBackdropAtTheDepthTheSceneGivesIt()
    {
        GameManager gm = PlayRace(folder);
        Stick(gm, Ahead(gm, 1));
        PlayerActions.Press("ButtonHome");
        RaceAgain(folder);
        // After the restore, every backdrop tile is back at z = 40.
        foreach (Transform bg in PlayerActions.FindObject("RaceGeneration/RaceBg").transform) Assert.Equal(40f, bg.position.z);
    }

    [Fact]
    public void TheTvGivesThreeLivesBehindAVideoThreeFallsSpendThemAndTheNextDropsAKnife()
    {
        // The video check answers with whether the rewarded video has loaded, so the TV can offer
        // its lives.
        AndroidJavaObject.Handlers["hasVideoAds"] = a => AdNetwork.RewardedVideoLoaded;
        GameManager gm = PlayRace(folder);
        Assert.Equal(0, gm.RaceLives);
        Stick(gm, Ahead(gm, 1));
        Stick(gm, Ahead(gm, 1));
        Transform tv = Track().First(t => t.name == "RaceTv");
        // Sticking the TV shows the TVrace rewarded video and gives three lives, each shown by one
        // bar.
        Stick(gm, tv);
        Assert.Contains("rewarded:TVrace", AdNetwork.Shown);
        Assert.Equal(3, gm.RaceLives);
        Assert.Equal(3, LifeBars());
        int knife = gm.RaceWeaponIndex;

        // Each fall while lives remain spends one life and keeps the knife.
        for (int falls = 1; falls <= 3; falls++)
        {
            Fall(gm);
            Assert.Equal(3 - falls, gm.RaceLives);
            Assert.Equal(3 - falls, LifeBars());
            Assert.Equal(knife, gm.RaceWeaponIndex);
        }
        // raceTotalWeapons stays 0 as long as lives cover the falls.
        Assert.Equal(0, gm.playerDataU2.raceTotalWeapons);

        // With no lives left, a fall drops the knife one index, and raceTotalWeapons goes from 0
        // to knife + 1.
        Fall(gm);
        Assert.Equal(knife - 1, gm.RaceWeaponIndex);
        Assert.Equal("Knife" + (knife - 1), gm.GetCurrentWeapons().name);
        Assert.Equal(knife + 1, gm.playerDataU2.raceTotalWeapons);
    }

    [Fact]
    public void OnTheLastKnifeAStickPaysAHundredCoinsAndTheKnifeStays()
    {
        // Starting at -2 puts the knife second to last. One stick reaches the last knife; a second
        // stick on it pays 100 coins because there is no next knife.
        GameManager gm = PlayRace(folder, -2);
        string last = "Knife" + (gm.GetAllWeaponsCount() - 1);
        int coins = gm.playerData.coins;
        Stick(gm, Ahead(gm, 1));
        Assert.Equal(last, gm.GetCurrentWeapons().name);
        Assert.Equal(coins, gm.playerData.coins);

        Stick(gm, Ahead(gm, 1));
        Assert.Equal(last, gm.GetCurrentWeapons().name);
        Assert.Equal(coins + 100, gm.playerData.coins);
    }

    [Fact]
    public void SavingTheKnifeWithEnoughCoinsKeepsItAndSpendsThemWithoutEnoughItOpensTheGoldenShop()
    {
        GameManager gm = PlayRace(folder);
        int coins = gm.playerData.coins;
        Stick(gm, Ahead(gm, 1));
        // Saving knife 1 costs 100, and the starting coins cover it.
        Assert.Equal(100, gm.GetRaceWeaponSaveCost());
        Assert.True(coins >= 100);

        // The HUD's save button, once it has faded in.
        Wait(0.5f);
        Assert.True(PlayerActions.Press("RaceSaveKnife/ButtonSaveKnife"));
        Assert.True(GameScene.Shown("RaceSaveKnifeControl.saveWindow"));
        Assert.True(GameScene.Shown("RaceSaveKnifeControl.saveButton"));
        Assert.Equal("100", PlayerActions.Show("RaceSaveKnifeControl.costText.text"));
        // Confirming spends the cost and records index 1 as the saved knife.
        Assert.True(PlayerActions.Press("SaveWindow/ButtonConfirm"));
        Assert.Equal(coins - 100, gm.playerData.coins);
        Assert.Equal(1, gm.playerDataU2.raceWeaponSaveIndex);
        // With no lives a fall would take the knife down, but not below the saved one.
        Fall(gm);
        Assert.Equal(1, gm.RaceWeaponIndex);

        // Opened again once the first window's exit clip has hidden it: the next knife costs more than is left.
        Stick(gm, Ahead(gm, 1));
        // The next stick brings the cost to 400, more than the coins left. The window then shows
        // Get instead of Save, and Get opens the golden shop without spending anything.
        Assert.Equal(400, gm.GetRaceWeaponSaveCost());
        Assert.True(gm.playerData.coins < 400);
        Wait(0.5f);
        Assert.True(PlayerActions.Press("RaceSaveKnife/ButtonSaveKnife"));
        Assert.Equal("400", PlayerActions.Show("RaceSaveKnifeControl.costText.text"));
        Assert.False(GameScene.Shown("RaceSaveKnifeControl.saveButton"));
        Assert.True(GameScene.Shown("RaceSaveKnifeControl.getButton"));
        Assert.True(PlayerActions.Press("SaveWindow/ButtonGet"));
        Assert.True(GameScene.Shown("GuiManager.goldenShop.gameObject"));
        Assert.Equal(coins - 100, gm.playerData.coins);
        Assert.Equal(1, gm.playerDataU2.raceWeaponSaveIndex);

        // Back in the race later, the saved knife is kept.
        Assert.True(PlayerActions.Press("GoldenShop/ButtonClose"));
        Assert.True(PlayerActions.Press("ButtonHome"));
        gm = RaceAgain(folder);
        Assert.Equal(1, gm.playerDataU2.raceWeaponSaveIndex);
    }

    [Fact]
    public void WithoutAChargeTheScissorsOfferThePurchaseOnlyAPaidOneCutsAndAChargeCutsAndIsSpent()
    {
        GameManager gm = PlayRace(folder);
        // With no charges, a tap on the scissors opens the buy window, and the rope joint stays.
        PlayerActions.Pointer("RaceScissors", "up", new Vector2(0f, 0f));
        Engine.Frames(3, 0.25f);
        Assert.True(PlayerActions.FindObject("RaceScissors/ScissorsBuyWindow").activeSelf);
        Assert.NotNull(PlayerActions.FindObject("RaceScissors/RopeJoint").GetComponent<FixedJoint>());

        // An unpaid buy closes the window and grants no charge, so the joint is still there.
        Assert.True(PlayerActions.Press("RaceScissors/ScissorsBuyWindow/ButtonBuy"));
        Engine.Frames(3, 0.25f);
        Assert.NotNull(PlayerActions.FindObject("RaceScissors/RopeJoint").GetComponent<FixedJoint>());
        Assert.Equal(0, gm.playerDataU5.raceScissors);
        Assert.False(PlayerActions.FindObject("RaceScissors/ScissorsBuyWindow").activeSelf);

        // Paid: a tap on the scissors opens the window again, and its buy button cuts.
        StandInStore.MarkPaid("com.velsazo.flippyknife.scissors");
        PlayerActions.Pointer("RaceScissors", "up", new Vector2(0f, 0f));
        Assert.True(PlayerActions.Press("RaceScissors/ScissorsBuyWindow/ButtonBuy"));
        Engine.Frames(3, 0.25f);
        // A paid buy gives 100 charges and removes the rope's FixedJoint. That cut spends none, so
        // the count stays at 100.
        Assert.Null(PlayerActions.FindObject("RaceScissors/RopeJoint").GetComponent<FixedJoint>());
        Assert.Equal(100, gm.playerDataU5.raceScissors);

        PlayerActions.Press("ButtonHome");
        gm = RaceAgain(folder);
        Assert.Equal(100, gm.playerDataU5.raceScissors);
        // In a later race, a tap with charges cuts the rope and spends one charge, taking 100 to
        // 99.
        PlayerActions.Pointer("RaceScissors", "up", new Vector2(0f, 0f));
        Engine.Frames(3, 0.25f);
        Assert.Null(PlayerActions.FindObject("RaceScissors/RopeJoint").GetComponent<FixedJoint>());
        Assert.Equal(99, gm.playerDataU5.raceScissors);
    }

    /// <summary>Sticks on the next platform until the object is on the track (the pools are drawn at random).</summary>
    static void StickUntil(GameManager gm, System.Func<bool> there)
    {
        // At most 40 sticks are tried; the assert after the loop fails the test if the object
        // never appeared.
        for (int i = 0; i < 40 && !there(); i++) Stick(gm, Ahead(gm, 1));
        Assert.True(there());
    }

    [Fact]
    public void TheRaceTutorialLetsATapCloseItOnlyOnceItsFirstSlideHasPlayed()
    {
        GameManager gm = PlayRace(folder, tutor: true);
        Animator slides = PlayerActions.FindObject("RaceTutor").GetComponent<Animator>();
        Assert.True(PlayerActions.FindObject("RaceTutor").activeSelf);
        Assert.False(PlayerActions.FindObject("RaceTutor/Close").activeSelf);
        // The main tutorial animator stays off while the race tutorial is up, and is enabled again
        // when the race tutorial exits.
        Assert.Equal(false, PlayerActions.Show("RaceTutorControl.mainTutorAnimator.enabled"));

        // A tap before the first slide has played is ignored, so no exit trigger is sent.
        Assert.True(PlayerActions.Press("RaceTutor/TapArea"));
        Assert.DoesNotContain("exit", slides.triggers);

        // After 1.25 s the slides have received skip and Close is shown. A tap then sends exit,
        // re-enables the main animator and leaves fadeStatus at 0.
        Wait(1.25f);
        Assert.Contains("skip", slides.triggers);
        Assert.True(PlayerActions.FindObject("RaceTutor/Close").activeSelf);
        Assert.True(PlayerActions.Press("RaceTutor/TapArea"));
        Assert.Equal("exit", slides.triggers.Last());
        Assert.Equal(true, PlayerActions.Show("RaceTutorControl.mainTutorAnimator.enabled"));
        Assert.Equal(0, PlayerActions.Show("GuiManager.fadeStatus"));
    }

    [Fact]
    public void ACaskIsSetIdleWhenLaidOnTheTrackAndResetWhenTheKnifeSticksInIt()
    {
        GameManager gm = PlayRace(folder);
        Transform cask = PlayerActions.FindObject("RaceCask").transform;
        // A cask laid ahead gets the idle trigger and, with sound on, an enabled audio source. A
        // stick in it triggers reset and disables the audio.
        StickUntil(gm, () => Ahead(gm, 1) == cask);
        Animator anim = cask.GetComponent<Animator>();
        Assert.Equal("idle", anim.triggers.Last());
        Assert.True(cask.GetComponent<AudioSource>().enabled);

        Stick(gm, cask);
        Assert.Equal(cask.position, gm.GetCurrentWeapons().position);
        Assert.Equal("reset", anim.triggers.Last());
        Assert.False(cask.GetComponent<AudioSource>().enabled);
    }

    [Fact]
    public void WithTheSoundOffACaskLaidOnTheTrackStaysSilent()
    {
        // With sound off, the cask still gets idle, but its audio source stays disabled.
        GameManager gm = PlayRace(folder, sound: false);
        Transform cask = PlayerActions.FindObject("RaceCask").transform;
        StickUntil(gm, () => Ahead(gm, 1) == cask);
        Assert.Equal("idle", cask.GetComponent<Animator>().triggers.Last());
        Assert.False(cask.GetComponent<AudioSource>().enabled);
    }

    [Fact]
    public void AMarioBlockHitOnTheRightPopsACoinThatPaysOnceAndHitOnTheLeftFalls()
    {
        GameManager gm = PlayRace(folder);
        GameObject mario = PlayerActions.FindObject("RaceMario");
        StickUntil(gm, () => mario.activeSelf);
        string blade = gm.GetCurrentWeapons().name + "/Blade";
        int coins = gm.playerData.coins;
        // One coin pays the knife multiplier times the club multiplier; for example, 2 × 1 gives 2
        // coins.
        int pay = gm.GetKnifeCoinsMultiplier() * gm.GetProfessionalClubCoinsMultiplier();

        // A right-side hit triggers right and shows Coin0. Hitting the coin twice pays only once,
        // and after 2.5 s the coin is gone.
        Collide(blade, "RaceMario/Right");
        Assert.Equal("right", mario.GetComponent<Animator>().triggers.Last());
        Assert.True(PlayerActions.FindObject("RaceMario/Coins/Coin0").activeSelf);
        Collide(blade, "RaceMario/Coins/Coin0");
        Collide(blade, "RaceMario/Coins/Coin0");
        Wait(2.5f);
        Assert.Equal(coins + pay, gm.playerData.coins);
        Assert.False(PlayerActions.FindObject("RaceMario/Coins/Coin0").activeSelf);

        // A left-side hit triggers left and makes the block non-kinematic, so physics takes over.
        Collide(blade, "RaceMario/Left");
        Assert.Equal("left", mario.GetComponent<Animator>().triggers.Last());
        Assert.False(mario.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void ARaceCoinTouchedByTheKnifePaysOnceAndGoesBackToThePool()
    {
        GameManager gm = PlayRace(folder);
        // This is the first active coin in the pool. Touching it twice pays one coin value, and
        // after 1.5 s it is inactive again.
        Transform coin = PlayerActions.FindObject("RaceGeneration/RaceCoins").transform.Cast<Transform>().First(t => t.gameObject.activeSelf);
        string blade = gm.GetCurrentWeapons().name + "/Blade";
        int coins = gm.playerData.coins;
        int pay = gm.GetKnifeCoinsMultiplier() * gm.GetProfessionalClubCoinsMultiplier();

        Collide(blade, "RaceCoins/" + coin.name);
        Collide(blade, "RaceCoins/" + coin.name);
        Wait(1.5f);
        Assert.Equal(coins + pay, gm.playerData.coins);
        Assert.False(coin.gameObject.activeSelf);
    }
}
