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
        SceneBuilder.Build(typeof(GameManager).Assembly);
        Engine.Frame();
    }

    public static T Get<T>() where T : Component
    {
        return (T)PlayerActions.Find(typeof(T).Name);
    }

    public static bool Shown(string path)
    {
        return (bool)PlayerActions.Show(path + ".activeSelf");
    }
}
