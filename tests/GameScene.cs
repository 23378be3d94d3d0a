using Firebase.RemoteConfig;
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Starts the game as the host does: a fresh engine, the scene built from Scene.json on a save
/// folder, its lifecycle and a first frame. Static events of EventManager are cleared first.
/// </summary>
static class GameScene
{
    public static string NewSaveFolder()
    {
        return Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    }

    public static void Start(string saveFolder)
    {
        Engine.Reset();
        foreach (FieldInfo f in typeof(EventManager).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
        AdNetwork.Reset();
        typeof(LocalizationManager).GetField("onChangeLanguage", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        // The editor's step: the sound list's hashes from its keys (string hashes differ between runs).
        ((SoundList)Resources.Load("SoundData/SoundListData")).Save();
        Application.persistentDataPath = saveFolder;
        // One seed for every run, so the random picks (the knife on sale, the bots) are the same each time.
        UnityEngine.Random.InitState(1);
        SceneBuilder.Build(typeof(GameManager).Assembly);
        Engine.Frame();
    }

    /// <summary>The remote config values the Firebase stand-in fetches for this save folder's runs.</summary>
    public static void RemoteValues(string folder, string json)
    {
        Directory.CreateDirectory(folder);
        FirebaseRemoteConfig.OverrideFile = Path.Combine(folder, "remote.json");
        File.WriteAllText(FirebaseRemoteConfig.OverrideFile, json);
    }

    public static T Get<T>() where T : Component
    {
        return (T)PlayerActions.Find(typeof(T).Name);
    }

    public static bool Shown(string path)
    {
        return (bool)PlayerActions.Show(path + ".activeSelf");
    }

    /// <summary>A first run to the menu: consent, disclaimer, premium window closed, the tutorial played, home.</summary>
    public static GameManager ToMenu(string folder)
    {
        Play(folder);
        PlayerActions.Press("ButtonHome");
        Engine.Frames(3);
        return Get<GameManager>();
    }

    /// <summary>From a fresh save past the consent and disclaimer windows.</summary>
    public static GameManager Consented(string folder)
    {
        Start(folder);
        PlayerActions.Press("gdprWindow/PlayNow");
        PlayerActions.Press("disclaimer/Ok");
        return Get<GameManager>();
    }

    /// <summary>A returning player: the first run played with today's daily prize taken, the app left (it saves), started again.</summary>
    public static GameManager StartPlayed(string folder)
    {
        Play(folder).playerDataU4.dailyPrizeLastDay = DateTime.UtcNow;
        PlayerActions.Background(true);
        Start(folder);
        return Get<GameManager>();
    }

    /// <summary>A returning start: the daily prize window's gift taken, then play.</summary>
    public static void TakeDailyPrizeAndPlay()
    {
        Xunit.Assert.True(PlayerActions.Press("DailyPrize/ButtonGet"));
        Wait(0.5f);
        Xunit.Assert.True(PlayerActions.Press("CollectGroup/GetButton"));
        Wait(5f);
        Xunit.Assert.True(PlayerActions.Press("ButtonPlay"));
    }

    /// <summary>From a fresh save to play: consent, disclaimer, then closing the premium offer starts play; the first run's
    /// tutorial is played to its end unless asked not to.</summary>
    public static GameManager Play(string folder, bool tutorComplete = true)
    {
        Consented(folder);
        PlayerActions.Press("subscriptionWindow/Close");
        Engine.Frame();
        if (tutorComplete) Tutorial();
        return Get<GameManager>();
    }

    /// <summary>The first run's tutorial: a stick, a fall, two knives looked at in the shop, the shop closed, a stick.</summary>
    public static void Tutorial()
    {
        Stick();
        Swipe();
        PlayerActions.Collide("Knife0/HeightTrigger", "Stump");
        Collide("Knife0/Blade", "GameOverTrigger");
        Engine.Frames(60);
        PlayerActions.Press("ButtonCollect");
        Engine.Frame();
        foreach (string knife in new[] { "groupL/Item2", "groupL/Item3" })
        {
            PlayerActions.Pointer(knife, "up", new Vector2(0f, 0f));
            Engine.Frame();
        }
        PlayerActions.Press("Weapons/ButtonClose");
        Engine.Frames(3);
        Stick();
        Engine.Frames(30);
    }

    /// <summary>A throw that turns and sticks in the Meditation stump.</summary>
    static void Stick()
    {
        Swipe();
        PlayerActions.Collide("Knife0/HeightTrigger", "Stump");
        PlayerActions.Collide("Knife0/TurnTrigger", "TurnZone");
        Collide("Knife0/Blade", "Stump");
    }

    /// <summary>A swipe up on the click detector, as the host's down/drag/up do.</summary>
    public static void Swipe()
    {
        PlayerActions.Pointer("ClickDetector", "down", new Vector2(540, 300));
        Engine.Frame();
        PlayerActions.Pointer("ClickDetector", "drag", new Vector2(540, 1400));
        Engine.Frame();
        PlayerActions.Pointer("ClickDetector", "up", new Vector2(540, 1400));
        Engine.Frame();
    }

    /// <summary>A collision the physics engine reports, then a frame.</summary>
    public static void Collide(string a, string b)
    {
        PlayerActions.Collide(a, b);
        Engine.Frame();
    }

    /// <summary>Lets time pass in quarter-second frames.</summary>
    public static void Wait(float seconds)
    {
        Engine.Frames(Mathf.RoundToInt(seconds / 0.25f), 0.25f);
    }
}
