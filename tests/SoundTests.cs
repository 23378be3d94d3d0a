/*
 * Checks which sounds play during a game and in the menu. It reads the one-shots of the GUI source
 * on SoundManagerContainer and which looping sources play a given clip. Clips come from the
 * SoundList resource by key, first variant, so assertions compare the very AudioClip objects the
 * game plays. PlayWithKnife makes a knife owned, saves, restarts as a returning player with
 * today's daily prize taken and selects the knife through ShopTests.Tap. Other tests call
 * SoundController and SoundManager directly to see which theme wins and how one-shot handles are
 * freed, or read an event's handlers by reflection.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SoundTests : System.IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>A throw that sticks in the Meditation stump.</summary>
    static void Stick(GameManager gm)
    {
        // Unlike the Stick in SocialTests there is no turn trigger, so this is a straight throw
        // into the stump.
        string knife = gm.GetCurrentWeapons().name;
        GameScene.Swipe();
        GameScene.Collide(knife + "/HeightTrigger", "Stump");
        GameScene.Collide(knife + "/Blade", "Stump");
    }

    /// <summary>The source that plays the sound effects (SoundManager.Play without a position).</summary>
    static AudioSource Effects()
    {
        return GameObject.Find("SoundManagerContainer").GetComponent<AudioSource>();
    }

    static AudioClip Clip(string key)
    {
        return ((SoundList)Resources.Load("SoundData/SoundListData")).clips.First(c => c.key == key).variants[0];
    }

    static bool Playing(AudioClip clip)
    {
        // Only looping sources count, so a one-shot of the same clip never makes Playing true.
        return Object.FindObjectsOfType<AudioSource>().Any(s => s.clip == clip && s.isPlaying && s.loop);
    }

    [Fact]
    public void AStickPlaysTheWeaponsStickSoundAndAWeaponChangeSwitchesIt()
    {
        GameManager gm = GameScene.Play(folder);
        int played = Effects().oneShots.Count;
        Stick(gm);
        // Skip(played) limits the check to one-shots played by this stick.
        Assert.Contains(Clip("lightHit"), Effects().oneShots.Skip(played));

        // Knife 10 (an axe) bought in the knife shop.
        gm.playerData.coins = 250;
        PlayerActions.Press("ButtonCollect");
        Engine.Frame();
        ShopTests.Tap(((ShopItems)Resources.Load("Shop/ShopItems"))[10]);
        PlayerActions.Press("Weapons/BuyButton");
        PlayerActions.Press("Weapons/ButtonClose");
        Engine.Frames(3);
        Assert.Equal("Knife10", gm.GetCurrentWeapons().name);
        played = Effects().oneShots.Count;
        Stick(gm);
        // The axe plays axeUp and axeHit and no longer plays the knife's lightHit.
        Assert.Contains(Clip("axeUp"), Effects().oneShots.Skip(played));
        Assert.Contains(Clip("axeHit"), Effects().oneShots.Skip(played));
        Assert.DoesNotContain(Clip("lightHit"), Effects().oneShots.Skip(played));
    }

    [Fact]
    public void WithTheGuitarKnifeASwipePlaysItsThemeInsteadOfTheMainOneUntilGameOver()
    {
        // A returning player who has the guitar knife (one of the daily prize's) selects it in the knife shop.
        GameManager gm = GameScene.Play(folder);
        // dailyPrizeLastDay set to now keeps the restart out of the daily prize, so the menu's
        // ButtonCollect can be pressed.
        gm.playerData.weaponStates[65] = ItemState.Open;
        gm.playerDataU4.dailyPrizeLastDay = System.DateTime.UtcNow;
        PlayerActions.Background(true);
        GameScene.Start(folder);
        gm = GameScene.Get<GameManager>();
        PlayerActions.Press("ButtonCollect");
        Engine.Frame();
        ShopTests.Tap(((ShopItems)Resources.Load("Shop/ShopItems"))[65]);
        PlayerActions.Press("Weapons/PlayButton");
        Engine.Frames(3);
        Assert.Equal("Knife65", gm.GetCurrentWeapons().name);

        GameScene.Swipe();
        // The swipe swaps mainTheme for guitarTheme, and hitting GameOverTrigger swaps them back.
        Assert.True(Playing(Clip("guitarTheme")));
        Assert.False(Playing(Clip("mainTheme")));
        GameScene.Collide("Knife65/HeightTrigger", "Stump");
        GameScene.Collide("Knife65/Blade", "GameOverTrigger");
        Assert.False(Playing(Clip("guitarTheme")));
        Assert.True(Playing(Clip("mainTheme")));
    }

    /// <summary>A returning player who owns this knife selects it in the knife shop, after turning the sound off if asked.</summary>
    GameManager PlayWithKnife(int index, bool soundOff = false)
    {
        GameManager gm = GameScene.Play(folder);
        gm.playerData.weaponStates[index] = ItemState.Open;
        gm.playerDataU4.dailyPrizeLastDay = System.DateTime.UtcNow;
        PlayerActions.Background(true);
        GameScene.Start(folder);
        // Sound is turned off from the menu's settings before the knife is picked.
        if (soundOff)
        {
            PlayerActions.Press("Menu/ButtonSettings");
            PlayerActions.Press("Settings/SwitchSound");
            PlayerActions.Press("Settings/ButtonClose");
        }
        PlayerActions.Press("ButtonCollect");
        Engine.Frame();
        ShopTests.Tap(((ShopItems)Resources.Load("Shop/ShopItems"))[index]);
        PlayerActions.Press("Weapons/PlayButton");
        Engine.Frames(3);
        // The GameManager is fetched again because Start replaced the one Play returned.
        Assert.Equal("Knife" + index, GameScene.Get<GameManager>().GetCurrentWeapons().name);
        return GameScene.Get<GameManager>();
    }

    [Fact]
    public void WithSoundOffTheFlamethrowerThatFiredShowsItsFailFlamesAtGameOver()
    {
        GameManager gm = PlayWithKnife(63, true);
        Assert.False(gm.playerDataU1.sound);
        Stick(gm);
        // With sound off, the flamethrower's main particles still show after a stick, and its fail
        // particles show at game over.
        Assert.True(PlayerActions.FindObject("Knife63/ParticlesMain").activeSelf);
        GameScene.Swipe();
        GameScene.Collide("Knife63/HeightTrigger", "Stump");
        GameScene.Collide("Knife63/Blade", "GameOverTrigger");
        Assert.True(PlayerActions.FindObject("Knife63/ParticlesFail").activeSelf);
    }

    [Fact]
    public void TwoQuickStrongSwipesWithTheTactitoolTurnAndPushTheKnifeOnce()
    {
        PlayWithKnife(59);
        Rigidbody rig = PlayerActions.FindObject("GameManager/Knife59").GetComponent<Rigidbody>();
        // Only tacticalLazer one-shots are counted, before and after the swipes.
        int lasers = Effects().oneShots.Count(c => c == Clip("tacticalLazer"));
        // Four swipes before the knife rises past its height trigger; one in three starts a turn (three here).
        for (int i = 0; i < 4; i++) GameScene.Swipe();
        // After 150 frames exactly one more laser has played, and the y velocity must equal -100 /
        // rig.mass, the result of a single push.
        Engine.Frames(150);
        Assert.Equal(lasers + 1, Effects().oneShots.Count(c => c == Clip("tacticalLazer")));
        Assert.Equal(-100f / rig.mass, rig.velocity.y);
    }

    [Fact]
    public void TheAmbienceLoopsUntilTheMenuAndWithSoundOffNothingPlays()
    {
        GameScene.Play(folder);
        // Meditation, Endless, Trees, Target.
        for (int i = 0; i < 3; i++) PlayerActions.Press("NextMode");
        // Three NextMode presses go from Meditation to Target; ambienceTarget must loop there and
        // stop on the way home.
        Engine.Frames(120);
        Assert.True(Playing(Clip("ambienceTarget")));
        PlayerActions.Press("ButtonHome");
        Assert.False(Playing(Clip("ambienceTarget")));

        PlayerActions.Press("Menu/ButtonSettings");
        PlayerActions.Press("Settings/SwitchSound");
        // Counted after the sound switch so its own click is left out.
        int played = Effects().oneShots.Count;
        PlayerActions.Press("Settings/ButtonClose");
        PlayerActions.Press("Menu/ButtonPlay");
        Engine.Frames(120);
        // A throw into the Target board.
        string knife = GameScene.Get<GameManager>().GetCurrentWeapons().name;
        GameScene.Swipe();
        GameScene.Collide(knife + "/HeightTrigger", "TargetSpawn");
        // A hit on TargetBoard and the badges press then add no one-shot, and ambienceTarget never
        // starts.
        GameScene.Collide(knife + "/Blade", "TargetBoard");
        PlayerActions.Press("ButtonBadges");
        Assert.False(Playing(Clip("ambienceTarget")));
        Assert.Equal(played, Effects().oneShots.Count);
    }

    [Fact]
    public void AThrottledKeyDoesNotPlayTwiceWithinItsTime()
    {
        GameManager gameManager = GameScene.StartPlayed(folder);
        Engine.Frames(10);
        AudioClip coin = Clip("guiCoin");
        int played = Effects().oneShots.Count(c => c == coin);
        int coins = gameManager.playerData.coins;
        // The menu's egg pays a coin a tap.
        PlayerActions.Pointer("Egg", "down", new Vector2(0f, 0f));
        PlayerActions.Pointer("Egg", "down", new Vector2(0f, 0f));
        Engine.Frames(3);
        PlayerActions.Pointer("Egg", "down", new Vector2(0f, 0f));
        Assert.Equal(played + 1, Effects().oneShots.Count(c => c == coin));
        Engine.Frames(4);
        PlayerActions.Pointer("Egg", "down", new Vector2(0f, 0f));
        Assert.Equal(played + 2, Effects().oneShots.Count(c => c == coin));
        Assert.Equal(coins + 4, gameManager.playerData.coins);
    }

    [Fact]
    public void GoldenRushPlaysAloneOverARestingGuitarThemeAndHandsBackToIt()
    {
        GameScene.StartPlayed(folder);
        SoundController sc = GameScene.Get<SoundController>();
        // The guitar theme is started first so that golden rush has a theme to rest. Turning
        // golden rush off returns to guitar, not to main.
        sc.PlayGuitarTheme();
        sc.PlayGoldenRushTheme();
        Assert.True(Playing(Clip("goldenRushTheme")));
        Assert.False(Playing(Clip("guitarTheme")));
        Assert.False(Playing(Clip("mainTheme")));
        sc.PlayGoldenRushTheme(false);
        Assert.True(Playing(Clip("guitarTheme")));
        Assert.False(Playing(Clip("mainTheme")));
    }

    [Fact]
    public void TheFightThemePlaysAloneOverARestingGuitarThemeAndHandsBackToIt()
    {
        GameScene.StartPlayed(folder);
        SoundController sc = GameScene.Get<SoundController>();
        // The same order as the golden rush test: the fight theme rests guitar, and turning it off
        // resumes guitar.
        sc.PlayGuitarTheme();
        sc.PlayFightTheme();
        Assert.True(Playing(Clip("fightModeTheme")));
        Assert.False(Playing(Clip("guitarTheme")));
        Assert.False(Playing(Clip("mainTheme")));
        sc.PlayFightTheme(false);
        Assert.True(Playing(Clip("guitarTheme")));
        Assert.False(Playing(Clip("mainTheme")));
    }

    [Fact]
    public void AnEndedOneShotFreesItsSourceAndItsOldHandleStopsNothingElse()
    {
        GameScene.StartPlayed(folder);
        // The handle of the first one-shot, kept so it can be stopped once it is stale.
        int? first = SoundManager.PlayOneShoot("guiTap");
        // Twenty more one-shots, two frames apart, must each get a handle, so ended one-shots give
        // their sources back.
        for (int i = 0; i < 20; i++)
        {
            Assert.NotNull(SoundManager.PlayOneShoot("guiTap"));
            Engine.Frames(2);
        }
        // The first one-shot's source, free again, loops the fight theme: the old handle leaves it playing.
        SoundManager.Stop(SoundManager.PlayOneShoot("guiTap"));
        int? theme = SoundManager.PlayLooped("fightModeTheme");
        // first is stale by now, so stopping it must leave the looped theme playing.
        SoundManager.Stop(first);
        Assert.True(Playing(Clip("fightModeTheme")));
        SoundManager.Stop(theme);
    }

    [Fact]
    public void ADestroyedTutorialNoLongerHearsTheTutorialsEnd()
    {
        GameScene.Play(folder);
        // After a frame, no handler in onFullTutorFinished may target a destroyed object, which
        // Unity's == null detects; a null delegate counts as an empty list.
        Object.Destroy(PlayerActions.FindObject("Tutor/Full"));
        Engine.Frame();
        var handlers = (System.Delegate)typeof(EventManager).GetField("onFullTutorFinished", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
        Assert.DoesNotContain(handlers?.GetInvocationList() ?? new System.Delegate[0], h => h.Target is Object o && o == null);
    }
}
