/*
 * Wraps Unity's Social API, backed by Google Play Games, for sign-in, leaderboards and
 * achievements. On Start it activates the Play Games platform. Unless the player data's skip flag
 * is set, it then sets gameManager.LockPause and starts authentication. A successful sign-in
 * passes the user id to firebaseStorageControl.Init and caches the achievement list. A failed
 * sign-in sets the skip flag, so Start won't prompt again while that flag stays set. The show
 * methods sign in on demand, clear the flag, and then open the native UI.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Scripts.Utilities;

public class SocialHelper : Singleton<SocialHelper>
{
    string leaderboardIdZen;
    string leaderboardIdCabin;
    string leaderboardIdSequoia;
    string leaderboardIdTarget;


    IAchievement[] achievements = new IAchievement[0];
    ILeaderboard leaderboard;

    GameManager gameManager;
    FirebaseStorageControl firebaseStorageControl;
    void Awake()
    {
        // Reading Instance during Awake fills the static cache from the scene before other objects
        // ask for it.
        SocialHelper instance = Singleton<SocialHelper>.Instance;
        gameManager = ServiceProvider.GameManager;
        firebaseStorageControl = ServiceProvider.FirebaseStorageControl;
    }
    void Start()
    {
        leaderboardIdZen = "YOUR_LEADERBOARD_ID_ZEN";
        leaderboardIdCabin = "YOUR_LEADERBOARD_ID_CABIN";
        leaderboardIdSequoia = "YOUR_LEADERBOARD_ID_SEQUOIA";
        leaderboardIdTarget = "YOUR_LEADERBOARD_ID_TARGET";

        PlayGamesPlatform.DebugLogEnabled = false;
        // Activation makes Play Games the provider behind the Social calls below, so it must run
        // before Authenticate.
        PlayGamesPlatform.Activate();


        if (!gameManager.playerDataU3.skipSocialAuthenticate)
        {
            gameManager.LockPause = true;
            Social.localUser.Authenticate(OnProcessAuthentication);
        }
    }

    void OnProcessAuthentication(bool success)
    {
        Debug.Log("Social.localUser.Authenticate: " + success);
        if (!success)
        {
            gameManager.playerDataU3.skipSocialAuthenticate = true;
            return;
        }
        firebaseStorageControl.Init(Social.localUser.id);
        LoadAchievements();
    }

    public void LogOut()
    {
        gameManager.playerDataU3.skipSocialAuthenticate = true;
    }

    public string GetLocalUserId()
    {
        return Social.localUser.id;
    }

    void LoadLeaderboard()
    {

        leaderboard = Social.CreateLeaderboard();
        leaderboard.id = leaderboardIdZen;
        leaderboard.timeScope = TimeScope.AllTime;
        leaderboard.LoadScores(loaded => Debug.Log("leaderboard.LoadScores: " + loaded));
    }

    void LoadAchievements()
    {
        // The callback replaces the cached array; until it runs, achievements is the empty initial
        // array, so FindAchievement finds nothing.
        Social.LoadAchievements((loadedAchievements) =>
        {
            achievements = loadedAchievements;
        });
    }

    public void ReportScore(long score, GameMode mode)
    {
        // Scores from a user who is not signed in are dropped without logging.
        if (!Social.localUser.authenticated)
            return;
        // A mode not handled by the switch leaves id as an empty string, which is still passed to
        // ReportScore.
        var id = string.Empty;
        switch (mode)
        {
            case GameMode.Endless:
                id = leaderboardIdCabin;
                break;
            case GameMode.Meditation:
                id = leaderboardIdZen;
                break;
            case GameMode.Trees:
                id = leaderboardIdSequoia;
                break;
            case GameMode.Target:
                id = leaderboardIdTarget;
                break;
            default:
                break;
        }
        Social.ReportScore(score, id, success =>
        {
            Debug.LogFormat("Report score {0} result: {1}", score, success);
        });
    }

    public void ShowLeaderBoard()
    {
        if (!Social.localUser.authenticated)
        {
            gameManager.LockPause = true;
            // The callback acts only on success; on failure nothing opens and the skip flag keeps
            // its value.
            Social.localUser.Authenticate(succeed =>
            {
                if (succeed)
                {
                    OnProcessAuthentication(succeed);
                    Social.ShowLeaderboardUI();
                    // Clearing the flag means Start will prompt for sign-in again on a later run
                    // while it stays clear.
                    gameManager.playerDataU3.skipSocialAuthenticate = false;
                }
            });
        }
        else
        {
            Social.ShowLeaderboardUI();
        }
    }

    /// <summary>
    /// Signs in only when needed; a successful sign-in also opens the leaderboard UI, and an
    /// already signed-in user gets nothing.
    /// </summary>
    public void NeedAuthenticate()
    {
        if (!Social.localUser.authenticated)
        {
            gameManager.LockPause = true;
            Social.localUser.Authenticate(succeed =>
            {
                if (succeed)
                {
                    OnProcessAuthentication(succeed);
                    Social.ShowLeaderboardUI();
                    gameManager.playerDataU3.skipSocialAuthenticate = false;
                }
            });
        }
    }


    public void ShowAchievements()
    {
        if (!Social.localUser.authenticated)
        {
            gameManager.LockPause = true;
            Social.localUser.Authenticate(succeed =>
            {
                if (succeed)
                {
                    OnProcessAuthentication(succeed);
                    Social.ShowAchievementsUI();
                    gameManager.playerDataU3.skipSocialAuthenticate = false;
                }
            });
        }
        else
            Social.ShowAchievementsUI();
    }


    public IAchievement[] GetAchievements()
    {
        return achievements;
    }

    public void UnlockAchievement(string achievementId)
    {
        var achievement = FindAchievement(achievementId);
        // Unknown ids, already logged by FindAchievement, and achievements that are already
        // completed are both ignored.
        if (achievement == null || achievement.completed)
            return;

        achievement.percentCompleted = 100.0f;
        achievement.ReportProgress(success => Debug.LogFormat("achievement {0} report status: {1}", achievementId, success));
    }

    /// <summary>
    /// Runs a linear search over the cached array and returns null when no id matches.
    /// </summary>
    IAchievement FindAchievement(string achievementId)
    {
        foreach (var achievement in achievements)
            if (achievement.id == achievementId)
                return achievement;

        Debug.LogError("Failed to find achievement with id: " + achievementId);
        return null;
    }
}
