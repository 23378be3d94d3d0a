// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: sign-in succeeds as a local user;
// reported scores are kept in memory and answered true; no achievements are defined; the platform's
// windows show nothing (the leaderboard window is counted). Callbacks come at once; a callback's
// exception is logged. Written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope { AllTime }

    public interface ILocalUser
    {
        string id { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        bool completed { get; }
        double percentCompleted { get; set; }
        void ReportProgress(Action<bool> callback);
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        TimeScope timeScope { get; set; }
        void LoadScores(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly LocalUser user = new LocalUser();
        static readonly Dictionary<string, List<long>> scores = new Dictionary<string, List<long>>();

        public static ILocalUser localUser { get { return user; } }

        /// <summary>How many times the game opened the platform's leaderboard window.</summary>
        public static int LeaderboardUIShown { get; private set; }

        /// <summary>The scores reported to a leaderboard, in order (empty for an unknown one).</summary>
        public static IList<long> ReportedScores(string board)
        {
            List<long> list;
            return scores.TryGetValue(board, out list) ? list.AsReadOnly() : new long[0];
        }

        /// <summary>For tests: signs the local user out and forgets scores and windows (they are static and outlive a scene).</summary>
        public static void Reset()
        {
            user.SignOut();
            scores.Clear();
            LeaderboardUIShown = 0;
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!scores.ContainsKey(board)) scores[board] = new List<long>();
            scores[board].Add(score);
            Answer(callback, true);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            // The platform defines no achievements here.
            Answer(() => callback(new IAchievement[0]));
        }

        public static ILeaderboard CreateLeaderboard() { return new Leaderboard(); }

        public static void ShowLeaderboardUI() { LeaderboardUIShown++; }

        public static void ShowAchievementsUI() { }

        static void Answer(Action<bool> callback, bool value) { Answer(() => callback(value)); }

        static void Answer(Action callback)
        {
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        class LocalUser : ILocalUser
        {
            public string id { get { return "local-user"; } }
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Answer(callback, true);
            }

            public void SignOut() { authenticated = false; }
        }

        class Leaderboard : ILeaderboard
        {
            public string id { get; set; }
            public TimeScope timeScope { get; set; }
            public void LoadScores(Action<bool> callback) { Answer(callback, true); }
        }
    }
}
