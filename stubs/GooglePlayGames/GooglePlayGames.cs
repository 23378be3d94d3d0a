// Stand-in for the Google Play Games plug-in (GooglePlayGames, GooglePlayGames.BasicApi): plain;
// Activate does nothing. Sign-in and scores go through the UnityEngine.Social
// stand-in, which signs in a local user. Written from the game's calls.

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled { get; set; }

        public static void Activate() { }
    }
}

namespace GooglePlayGames.BasicApi
{
    // The game imports this namespace but uses none of its types; a namespace needs one to exist.
    internal static class BasicApiNamespace { }
}
