using UnityEngine;
using Firebase.RemoteConfig;

public class GameOverInterstitialModule : MonoBehaviour
{
    private GameManager gameManager;    
    private InterstitialGameOverData interstitialGameOverData;

    private int gameOverCount;
    private int needCallCount;
    private bool alreadyFirstCall = false;
    /// <summary>
    /// Caching starts within the last five game-overs before the threshold. With needCallCount 7,
    /// counts 3 to 6 cache and count 7 shows the interstitial and resets.
    /// </summary>
    private const int CACHE_COUNT_DIF = 5;

    [System.Serializable]
    private class InterstitialGameOverData
    {
        public int androidFirstCall;
        public int androidNextCall;
        public int iosFirstCall;
        public int iosNextCall;

        public int GetFirstCall()
        {
#if UNITY_IOS
            return iosFirstCall;
#else
            return androidFirstCall;
#endif
        }

        public int GetNextCall()
        {
#if UNITY_IOS
            return iosNextCall;
#else
            return androidNextCall;
#endif
        }
    }

    private void Awake()
    {
        EventManager.onGameOver += OnGameOver;
        EventManager.OnRemoteConfigFetched += UpdateInterstitialGameOverData;
        gameManager = ServiceProvider.GameManager;
    }

    private void Start()
    {
        UpdateInterstitialGameOverData();
    }

    private void GameOver()
    {
        // These cases skip counting entirely, so they never advance toward an interstitial.
        if (gameManager.playerData.gotoNextModsTutor || gameManager.GetGeneratorMode() == GameMode.Fight || 
            gameManager.GetGeneratorMode() == GameMode.Boom || gameManager.IsNoAdsPurchased())
        {
            return;
        }

        needCallCount = alreadyFirstCall? interstitialGameOverData.GetNextCall() : interstitialGameOverData.GetFirstCall();
        gameOverCount++;

        // Reaching the threshold shows the cached interstitial, resets the counter and switches to
        // the next-call interval.
        if (gameOverCount >= needCallCount)
        {
            alreadyFirstCall = true;
            gameOverCount = 0;
            gameManager.ShowInterstitial("GameOverVideo");
        }        
        else if (gameOverCount > needCallCount - CACHE_COUNT_DIF)
        {
            gameManager.CacheInterstitial();
        }
    }

    private void UpdateInterstitialGameOverData()
    {
        string data = FirebaseRemoteConfig.GetValue("InterstitialGameOverData").StringValue;
        // Kept when parsing gives null. With all zeros, needCallCount is 0, so every counted
        // game-over reaches the threshold.
        interstitialGameOverData = new InterstitialGameOverData();

        InterstitialGameOverData newData = JsonUtility.FromJson<InterstitialGameOverData>(data);

        if (newData != null)
        {
            interstitialGameOverData = newData;
        }
    }

    /// <summary>
    /// The collider is not used.
    /// </summary>
    private void OnGameOver(ref Collider col)
    {
        GameOver();
    }
}
