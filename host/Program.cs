// The start: does the engine's part for the game. Builds the scene, runs its lifecycle and frames,
// and reads typed commands on stdin, each a thing the engine does for a player. No game logic here.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using Firebase.RemoteConfig;
using UnityEngine;

static class Program
{
    const string Help = "commands: frames N | press Type.Method [args] | down|drag|up Object x y | collide A B | key KeyCode | show Type.member[.member] | quit";

    static int Main(string[] args)
    {
        Application.persistentDataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "save");
        if (args.Length > 1) FirebaseRemoteConfig.OverrideFile = Path.GetFullPath(args[1]);
        AndroidJavaObject.Handlers["hasVideoAds"] = a => AdNetwork.RewardedVideoLoaded;
        foreach (string logged in new[] { "showInters", "hideBanner", "showBanner", "exit" })
        {
            string name = logged;
            AndroidJavaObject.Handlers[name] = a => { Console.WriteLine("[activity] " + name); return null; };
        }
        // The editor's step: the sound list's hashes from its keys (string hashes differ between runs).
        ((SoundList)Resources.Load("SoundData/SoundListData")).Save();
        SceneBuilder.Build(typeof(GameManager).Assembly);
        Engine.Frame();
        Console.WriteLine(Help);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            try
            {
                if (!Run(words)) break;
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.Message);
            }
        }
        return 0;
    }

    static bool Run(string[] words)
    {
        switch (words[0])
        {
            case "frames":
                Engine.Frames(int.Parse(words[1]));
                Console.WriteLine("> frame " + Time.frameCount + ", time " + Time.time.ToString("F2", CultureInfo.InvariantCulture));
                break;
            case "press":
                string[] target = words[1].Split('.');
                object result = PlayerActions.Press(target[0], target[1], words.Skip(2).ToArray());
                Engine.Frame();
                Console.WriteLine("> pressed " + words[1] + (result == null ? "" : " = " + result));
                break;
            case "down":
            case "drag":
            case "up":
                PlayerActions.Pointer(words[1], words[0], new Vector2(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture)));
                Engine.Frame();
                Console.WriteLine("> " + words[0] + " " + words[1]);
                break;
            case "collide":
                PlayerActions.Collide(words[1], words[2]);
                Engine.Frame();
                Console.WriteLine("> collided " + words[1] + " with " + words[2]);
                break;
            case "key":
                Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                Engine.Frame();
                Console.WriteLine("> key " + words[1]);
                break;
            case "show":
                Console.WriteLine("> " + words[1] + " = " + Describe(PlayerActions.Show(words[1])));
                break;
            case "quit":
                Application.Quit();
                return false;
            default:
                Console.WriteLine(Help);
                break;
        }
        return true;
    }

    static string Describe(object value)
    {
        if (value == null) return "null";
        if (value is string || !(value is IEnumerable)) return value.ToString();
        return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Describe)) + "]";
    }
}
