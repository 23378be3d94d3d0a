// Stand-in for UnityEngine.Application: the save folder (which the host and the tests set) and the
// device's answers (language, network) which the host may set; OpenURL opens nothing and logs the URL.
// Quit sends OnApplicationQuit to the scripts and raises quitRequested for the host.
// Written from the game's calls.
using System;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Belarusian, ChineseSimplified, ChineseTraditional, Czech, Dutch, English, French, German, Greek,
        Hungarian, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Polish, Portuguese, Russian,
        Slovak, Spanish, Turkish, Ukrainian, Vietnamese, Unknown
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string dataFolder = Path.Combine(Path.GetTempPath(), "game-save");

        /// <summary>The save folder. Setting it makes PlayerPrefs read its file there again.</summary>
        public static string persistentDataPath
        {
            get { return dataFolder; }
            set { dataFolder = value; PlayerPrefs.Unload(); }
        }

        /// <summary>The folder that holds Resources/, so dataPath + "/Resources/..." names a resource file.</summary>
        public static string dataPath { get { return Path.GetDirectoryName(Resources.Root.TrimEnd('/', '\\')); } }

        public static string identifier { get; } = "com.example.game";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Raised by Quit; the host reads it and stops.</summary>
        public static bool quitRequested { get; set; }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            if (quitRequested) return;
            quitRequested = true;
            foreach (GameObject go in Engine.Live) Engine.Deliver(go, "OnApplicationQuit", null);
        }
    }
}
