// The start: does the engine's and the phone's part for the game. Starts the first scene, whose
// SceneLoader loads the game's scene (built here), runs its lifecycle and frames, and reads typed commands
// on stdin, each a thing the engine or the phone does for a player. No game logic here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Firebase.DynamicLinks;
using Firebase.Messaging;
using Firebase.RemoteConfig;
using Scripts.Network;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using VoxelBusters.NativePlugins;

static class Program
{
    const string Help = "commands: frames N | press Control [text] | down|drag|up Object x y | collide A B | move|turn Object x y z"
        + " | key KeyCode | background | foreground | network off|on | push key=value... | link | share | offerwall N"
        + " | other join KnifeId | other turn fx fy torque direction | other end success x y angle | show Type.member[.member] | quit";

    /// <summary>The other phone of a multiplayer match, once it joined.</summary>
    static OtherPhone other;

    static int Main(string[] args)
    {
        // The device, given at start: --language SystemLanguage, --model deviceModel.
        List<string> given = args.ToList();
        string language = Option(given, "--language"), model = Option(given, "--model");
        // A language the game doesn't name is Unknown to it.
        SystemLanguage device;
        if (language != null) Application.systemLanguage = Enum.TryParse(language, out device) ? device : SystemLanguage.Unknown;
        if (model != null) SystemInfo.deviceModel = model;
        Application.persistentDataPath = Path.GetFullPath(given.Count > 0 ? given[0] : "save");
        if (given.Count > 1) FirebaseRemoteConfig.OverrideFile = Path.GetFullPath(given[1]);
        AndroidJavaObject.Handlers["hasVideoAds"] = a => AdNetwork.RewardedVideoLoaded;
        foreach (string logged in new[] { "showInters", "hideBanner", "showBanner", "exit" })
        {
            AndroidJavaObject.Handlers[logged] = a => { Console.WriteLine("[activity] " + logged); return null; };
        }
        // The editor's step: the sound list's hashes from its keys (string hashes differ between runs).
        ((SoundList)Resources.Load("SoundData/SoundListData")).Save();
        // The first scene holds SceneLoader, which asks for scene 1, the game's. The load ends between frames:
        // the first scene goes and the game's is built.
        GameObject first = new GameObject("SceneLoader");
        first.AddComponent<SceneLoader>();
        int load = -1;
        SceneManager.Loader = index => load = index;
        Engine.Frame();
        if (load == 1)
        {
            UnityEngine.Object.Destroy(first);
            SceneBuilder.Build(typeof(GameManager).Assembly);
        }
        Engine.Frame();
        Console.WriteLine(Help);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            // Words are split at spaces; a name holding a space is written in double quotes ("Main Camera").
            string[] words = Regex.Matches(line, "\"([^\"]*)\"|\\S+").Cast<Match>().Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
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
                bool pressed = PlayerActions.Press(words[1], words.Length > 2 ? words[2] : null);
                Engine.Frame();
                Console.WriteLine(pressed ? "> pressed " + words[1] : "> " + words[1] + " is not active or not interactable: nothing happens");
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
            case "move":
            case "turn":
                // Where physics ends a flight: the object's world position or rotation (Euler angles).
                GameObject moved = PlayerActions.FindObject(words[1]);
                if (moved == null) throw new ArgumentException("no object " + words[1]);
                if (words[0] == "move") moved.transform.position = Vector(words, 2);
                else moved.transform.eulerAngles = Vector(words, 2);
                Console.WriteLine("> " + words[0] + " " + words[1]);
                break;
            case "key":
                Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                Engine.Frame();
                Console.WriteLine("> key " + words[1]);
                break;
            case "background":
            case "foreground":
                PlayerActions.Background(words[0] == "background");
                Engine.Frame();
                Console.WriteLine("> " + words[0]);
                break;
            case "network":
                Application.internetReachability = words[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                Engine.Frame();
                Console.WriteLine("> network " + Application.internetReachability);
                break;
            case "push":
                FirebaseMessaging.RaiseMessageReceived(words.Skip(1).Select(w => w.Split(new[] { '=' }, 2)).ToDictionary(kv => kv[0], kv => kv.Length > 1 ? kv[1] : ""));
                Engine.Frame();
                Console.WriteLine("> push " + string.Join(" ", words.Skip(1)));
                break;
            case "link":
                DynamicLinks.RaiseDynamicLinkReceived();
                Engine.Frame();
                Console.WriteLine("> dynamic link");
                break;
            case "share":
                // The plug-in reports a closed sheet alike, shared or cancelled.
                NPBinding.Sharing.Finish(eShareResult.CLOSED);
                Engine.Frame();
                Console.WriteLine("> share sheet closed");
                break;
            case "offerwall":
                AdNetwork.OfferwallCoins = int.Parse(words[1]);
                Console.WriteLine("> the offerwall credits " + AdNetwork.OfferwallCoins + " coins on its next showing");
                break;
            case "other":
                Other(words);
                Engine.Frame();
                break;
            case "show":
                Console.WriteLine("> " + words[1] + " = " + Describe(PlayerActions.Show(words[1])));
                break;
            case "quit":
                // As the phone closes an app: it goes to the background first.
                PlayerActions.Background(true);
                Application.Quit();
                return false;
            default:
                Console.WriteLine(Help);
                break;
        }
        return true;
    }

    /// <summary>The other phone of a multiplayer match: joins the match the game listed, sends its turn and its end of turn.</summary>
    static void Other(string[] words)
    {
        if (other == null && words[1] != "join") throw new ArgumentException("the other phone has not joined: other join KnifeId");
        switch (words[1])
        {
            case "join":
                int knifeId = int.Parse(words[2]);
                other = new OtherPhone(Id(NetworkMessages.Type.PlayerConnected), id => new NetworkMessages.PlayerConnected { playerId = id, knifeId = knifeId },
                    m => { MessageBase got = NetworkMessages.ReadMessage(m); Console.WriteLine("[other phone] got " + Describe(got)); return got; },
                    Id(NetworkMessages.Type.StartGame), Id(NetworkMessages.Type.PlayerTurnInfo), Id(NetworkMessages.Type.PlayerEndTurn), Id(NetworkMessages.Type.EndGame));
                break;
            case "turn":
                other.Send(Id(NetworkMessages.Type.PlayerTurnInfo), new NetworkMessages.PlayerTurnInfo
                    { playerId = other.id, force = new Vector2(Number(words[2]), Number(words[3])), torque = Number(words[4]), direction = int.Parse(words[5]) });
                break;
            case "end":
                other.Send(Id(NetworkMessages.Type.PlayerEndTurn), new NetworkMessages.PlayerEndTurn
                    { playerId = other.id, success = bool.Parse(words[2]), position = new Vector2(Number(words[3]), Number(words[4])), rotation = new Vector3(0, 0, Number(words[5])) });
                break;
            default:
                Console.WriteLine(Help);
                return;
        }
        Console.WriteLine("> other phone " + words[1]);
    }

    static short Id(NetworkMessages.Type type)
    {
        return NetworkMessages.ConvertToGlobalMessageType(type);
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static Vector3 Vector(string[] words, int from)
    {
        return new Vector3(Number(words[from]), Number(words[from + 1]), Number(words[from + 2]));
    }

    /// <summary>Takes "--name value" out of the arguments; its value, or null.</summary>
    static string Option(List<string> args, string name)
    {
        int i = args.IndexOf(name);
        if (i < 0 || i + 1 >= args.Count) return null;
        string value = args[i + 1];
        args.RemoveRange(i, 2);
        return value;
    }

    static string Describe(object value)
    {
        if (value == null) return "null";
        if (value is ITuple) return "(" + string.Join(", ", Enumerable.Range(0, ((ITuple)value).Length).Select(i => Describe(((ITuple)value)[i]))) + ")";
        if (value is string || value is UnityEngine.Object || value.GetType().IsPrimitive || value.GetType().IsEnum) return value.ToString();
        if (value is IEnumerable) return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Describe)) + "]";
        if (value.ToString() != value.GetType().ToString()) return value.ToString();
        // A record with no text of its own (an analytics parameter, a notification): its public fields and properties.
        Type type = value.GetType();
        return type.Name + " {" + string.Join(", ", type.GetFields().Select(f => f.Name + " = " + Describe(f.GetValue(value)))
            .Concat(type.GetProperties().Where(p => p.GetIndexParameters().Length == 0).Select(p => p.Name + " = " + Describe(p.GetValue(value))))) + "}";
    }
}
