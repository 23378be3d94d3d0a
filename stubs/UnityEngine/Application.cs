// Stand-in for UnityEngine.Application: the save folder (which the host and the tests set), the log
// event, and the player's answers that a run needs. Written from the game's calls.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string dataFolder = Path.Combine(Path.GetTempPath(), "game-save");

        /// <summary>The save folder. Setting it makes PlayerPrefs read its file there again.</summary>
        public static string persistentDataPath
        {
            get { return dataFolder; }
            set { dataFolder = value; PlayerPrefs.Unload(); }
        }

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string text, LogType type)
        {
            if (logMessageReceived != null) logMessageReceived(text, "", type);
        }
    }
}
