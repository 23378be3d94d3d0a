/*
 * Runs fight mode as a chain of levels. GenerateStart shows the root and the level at Curlevel,
 * then spawns a bot at that level's start object. Platform hits reported through
 * SetFightThrustedPlatfom move a local platform index forward, and hitting the level's final
 * collider wins the round. WinRound and LoseRound each act only on the first result after
 * GenerateFight; they open a window and start a coroutine. The window buttons then lead to
 * NextRound (next level), Continue (same level again) or a reset to level 0, and ResetGenerator
 * stops all three coroutines.
 */
using Scripts.Utilities;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FightGeneration : MonoBehaviour
{
    [SerializeField] GameObject fightLight;
    /// <summary>
    /// Indexed by Curlevel; clearing the last entry ends the battle with winBattleWindow instead of
    /// the round window.
    /// </summary>
    [SerializeField] FightLevel[] levels;
    [SerializeField] GameObject fightRootGo;
    [SerializeField] GameObject nextRoundButtonParticlesGo;
    [SerializeField] GameObject winRoundWindow;
    [SerializeField] GameObject loseRoundWindow;
    [SerializeField] GameObject winBattleWindow;
    [SerializeField] GameObject buttonTakeKnife;
    [SerializeField] GameObject buttonTakeCoins;
    [SerializeField] GameObject buttonYesAds;
    [SerializeField] GameObject buttonYes;
    [SerializeField] GameObject buttonNoAds;
    [SerializeField] GameObject winKnifeText;
    [SerializeField] Text roundText;
    [SerializeField] Text adsRewardCount;
    [SerializeField] Text rewardCount;
    [SerializeField] Text gameOverTimer;
    [SerializeField] Image cooldownImage;
    /// <summary>
    /// Seconds for the lose-window countdown; at 0 or below the countdown loop never runs and
    /// ButtonContinueNo fires at once.
    /// </summary>
    [SerializeField] int cooldownTimer;
    /// <summary>
    /// Coins given by ButtonTakeReward when the shop has no reward weapon left.
    /// </summary>
    [SerializeField] int coinsRewardAmount;
    [SerializeField] Button nextRoundAdsButton;

    GameObject winParticlesGo;
    Transform lastFightThrustedPlatform;

    Coroutine gameOverTimerCoroutine;
    Coroutine calculateResultCoroutine;
    Coroutine startTimerCoroutine;

    GameManager gameManager;
    BotsManager botsManager;
    ShopManager shopManager;
    GuiManager guiManager;
    SoundController soundController;
    RewardWindow rewardWindow;


    /// <summary>
    /// Lets Continue run at most once per result; WinRound and LoseRound clear it again.
    /// </summary>
    bool continued = false;
    /// <summary>
    /// Set by the first WinRound or LoseRound so later calls return early; only GenerateFight
    /// clears it.
    /// </summary>
    bool havedResult = false;

    WaitForSeconds wait1s;
    WaitForSeconds wait2s;

    /// <summary>
    /// Size of the player's last forward step in platforms, exposed as FightThrustRange;
    /// GenerateFight does not reset it.
    /// </summary>
    int fightNextThrustRange = 0;
    /// <summary>
    /// Player position as a child index on the level's first child line; 0 at the start of each
    /// fight.
    /// </summary>
    int curPlatformIndex = 0;

    public int FightThrustRange
    {
        get
        {
            return fightNextThrustRange;
        }
    }
    /// <summary>
    /// Kept in player data. The setter wraps only the exact value levels.Length: with 5 levels,
    /// setting 5 stores 0.
    /// </summary>
    int Curlevel
    {
        get
        {
            return gameManager.playerDataU4.fightLevel;
        }
        set
        {
            if (value == levels.Length)
            {
                value = 0;
            }
            gameManager.playerDataU4.fightLevel = value;
        }
    }

    /// <summary>
    /// The level's first child must hold the platforms in track order, and finalObjectCollider's
    /// first child is used as the win particles.
    /// </summary>
    [System.Serializable]
    class FightLevel
    {
        public GameObject level;
		public GameObject startObject;
		public Collider finalObjectCollider;
    }

    void Awake()
    {
        gameManager = ServiceProvider.GameManager;
        botsManager = ServiceProvider.BotsManager;
        shopManager = ServiceProvider.ShopManager;
        guiManager = ServiceProvider.GuiManager;
        soundController = ServiceProvider.SoundController;
        rewardWindow = ServiceProvider.RewardWindow;

        // Created once and reused by every coroutine run.
        wait1s = new WaitForSeconds(1);
        wait2s = new WaitForSeconds(2);
    }

    public void PrepareGenerator()
    {
    }

    public void LoadFightParams()
    {
    }
    public void SaveFightParams()
    {
    }
    public void ResetData()
    {
    }

    public void GenerateStart()
    {
        ChangeActivity();
        GenerateFight();
        fightLight.SetActive(true);
    }

    /// <summary>
    /// Hides the fight root, resets the bot and stops the result, lose-timer and start-timer
    /// coroutines, so none of them can fire after leaving the mode.
    /// </summary>
    public void ResetGenerator()
    {
        ChangeActivity(false);
        botsManager.ResetBot();
        fightLight.SetActive(false);

        if (winParticlesGo != null)
        {
            winParticlesGo.SetActive(false);
        }

        StopGameOverTimer();
        StopCalculateCoroutine();
        StopFightModeTimer();
    }

    void ChangeActivity(bool value = true)
    {
        fightRootGo.SetActive(value);
    }

    public Collider GetFinalObjectCollider()
    {
        return levels[Curlevel].finalObjectCollider;
    }


    #region Platforms Track
    /// <summary>
    /// Only platform hits in Fight mode with newThrust set advance the player; hitting the final
    /// collider wins the round instead.
    /// </summary>
    public void SetFightThrustedPlatfom(ref Collider col, bool newThrust)
    {
        if (gameManager.GetGeneratorMode() != GameMode.Fight)
        {
            return;
        }

        

        if (!newThrust)
        {
            return;
        }

        Transform colTr = col.transform;

        //final
        if (levels[Curlevel].finalObjectCollider == col)
        {
            WinRound();
            return;
        }


        // From index 3, hitting child 5 gives a range of 2 and the index becomes 5; a hit behind
        // gives 0, leaving the index unchanged while the last platform is still recorded.
        fightNextThrustRange = GetThrustPlatformRange(colTr, curPlatformIndex);
        curPlatformIndex += fightNextThrustRange;
        lastFightThrustedPlatform = colTr;
    }

    /// <summary>
    /// Bots use the same counting from their own platform index, without touching the player's
    /// state.
    /// </summary>
    public int GetBotThrustedPlatformRange(ref Collider col, int platform)
    {
        return GetThrustPlatformRange(col.transform, platform);
    }

    public int GetLocalPlatformIndex()
    {
        return curPlatformIndex;
    }

    /// <summary>
    /// Returns how many platforms forward the hit platform lies from the given index on the level's
    /// first child line; e.g. from index 3 hitting child 5 returns 2, and hitting child 3 or an
    /// earlier one returns 0.
    /// </summary>
    int GetThrustPlatformRange(Transform tr, int index)
    {
        Transform levelLines = levels[Curlevel].level.transform.GetChild(0);
        int newTrustRange = 0;

        // Counts children after the given index up to and including the hit one; if the collider
        // is not among them it lies at or behind the index, and no progress is made.
        for (int i = index + 1; i < levelLines.childCount; i++)
        {
            newTrustRange++;
            if (levelLines.GetChild(i) == tr)
            {
                return newTrustRange;
            }
        }

        return 0;
    }
    #endregion

    void FirstGeneration(Transform tr)
    {
        EventManager.FirstGeneration(tr);
    }

    #region GenerateFight
    /// <summary>
    /// Stops any pending result coroutine first, so an earlier win cannot open its window over the
    /// new fight.
    /// </summary>
    void GenerateFight()
    {
        StopCalculateCoroutine();

        winParticlesGo = levels[Curlevel].finalObjectCollider.transform.GetChild(0).gameObject;
        winParticlesGo.SetActive(false);

        // Clearing havedResult here re-arms WinRound and LoseRound for the new fight.
        havedResult = false;
        curPlatformIndex = 0;
        FightLevel curFightLvl = levels[Curlevel];
        curFightLvl.level.SetActive(true);
        lastFightThrustedPlatform = curFightLvl.startObject.transform;
        FirstGeneration(lastFightThrustedPlatform);
        botsManager.SpawnBot(lastFightThrustedPlatform, Curlevel);

    }

    public void RespawnFight()
    {
    }
    #endregion

    #region ButtonsEvents
    void WinBattle()
    {
        OpenWindow(winBattleWindow);
    }

    public void ButtonTakeReward()
    {
        // Gives a reward weapon while the shop has one, otherwise coinsRewardAmount coins.
        bool haveFreeWeapon = shopManager.IsAvailableRewardWeapons();
        PrizeParams prize = new PrizeParams();

        if (haveFreeWeapon)
        {
            prize.knifeIndex = shopManager.TakeFightRewardIndex();
            prize.prizeType = PrizeType.Knife;
        }
        else
        {
            prize.coinsAmount = coinsRewardAmount;
            prize.prizeType = PrizeType.Money;
        }

        // Disables the level before resetting the index to 0, or the wrong level would stay active.
        CloseWindow(winBattleWindow);
        DisableCurrentLevel();
        Curlevel = 0;
        rewardWindow.ButtonCollectGift(prize, null);
        SoundManager.Play("guiTap");
    }

    public void ButtonTakeKnifeReward()
    {
        shopManager.SetNew(shopManager.TakeFightRewardIndex());
        CloseWindow(winBattleWindow);
        DisableCurrentLevel();
        Curlevel = 0;
        guiManager.ButtonWeapons();
    }

    public void ButtonTakeCoinsReward()
    {
        CloseWindow(winBattleWindow);
        // Adds a fixed 3000 through SetMoney, not coinsRewardAmount.
        gameManager.SetMoney(3000);
        DisableCurrentLevel();
        Curlevel = 0;
        Continue();
    }
    #endregion

    #region WinWindow
    public void WinRound()
    {
        if (havedResult)
            return;

        // Records are 1-based: clearing Curlevel 4 with maxFightLevel 4 gives 5 > 4, so 5 is
        // stored, with a screenshot and a notification.
        if (Curlevel + 1 > gameManager.playerDataU4.maxFightLevel)
        {
            gameManager.FullRecordTakeScreenshoot(Curlevel + 1);
            guiManager.SetNewRecordNotify(true);
            gameManager.playerDataU4.maxFightLevel = Curlevel + 1;
        }

        havedResult = true;
        continued = false;
        winParticlesGo.SetActive(true);
        soundController.PlayFightTheme(false, false);
        SoundManager.Play("winFight");
        botsManager.ResetBot();
        gameManager.SetSmile(true, false);
        // The window opens after a one-second delay in CalculateResult.
        calculateResultCoroutine = StartCoroutine(CalculateResult());


        Singleton<DailyQuestsControl>.Instance.FightWin();
    }

    IEnumerator CalculateResult()
    {
		yield return wait1s;

		// On the last level the battle is won and no round window is shown.
		if (Curlevel == levels.Length - 1)
        {
            WinBattle();
            yield break;
        }

        roundText.text = string.Format("#{0}", Curlevel + 1);
        rewardCount.text = string.Format("{0}", GetRewardCount());
        adsRewardCount.text = string.Format("{0}", GetRewardCount(true));
        // The ads button and its particles are enabled only if a rewarded video is loaded at this
        // moment.
        nextRoundAdsButton.interactable = gameManager.IsRewardedVideoLoaded();
        nextRoundButtonParticlesGo.SetActive(gameManager.IsRewardedVideoLoaded());
        OpenWindow(winRoundWindow);
    }

    void StopCalculateCoroutine()
    { 
        if (calculateResultCoroutine != null)
        {
            StopCoroutine(calculateResultCoroutine);
        }
    }

    public void ButtonNextRound(bool withAds)
    {
        // If no video is loaded, the ads choice falls back to the plain reward and goes straight
        // to the next round.
        if (withAds)
        {
            if (gameManager.IsRewardedVideoLoaded())
            {
                // The doubled reward and the next round come only through the TakeAdsReward
                // callback.
                gameManager.ShowRewardedVideo(TakeAdsReward, "FightReward");

            }
            else
            {
                gameManager.SetMoney(GetRewardCount());
                NextRound();
            }
        }
        else
        {
            gameManager.SetMoney(GetRewardCount());
            NextRound();
        }

        SoundManager.Play("guiTap");
    }

    void TakeAdsReward()
    {
        gameManager.SetMoney(GetRewardCount(true));
        NextRound();
    }

    /// <summary>
    /// The level is disabled before Curlevel is raised, so the old level object is the one hidden.
    /// </summary>
    public void NextRound()
    {
        CloseWindow(winRoundWindow);
        DisableCurrentLevel();
        Curlevel++;
        GenerateFight();
        guiManager.SetFightTimer();
    }
    #endregion

    #region LoseWindow
    public void LoseRound()
    {
        if (havedResult)
        {
            return;
        }

        havedResult = true;
        continued = false;
        gameManager.SetSmile(false, true);
        soundController.PlayFightTheme(false, false);
        SoundManager.Play("loseFight");

        //gold
		guiManager.GoldenShopGetPrice();

		// Ad buttons appear only when ads were not bought off and a video is ready; otherwise the
		// plain Yes button is shown.
		bool rewardAvailable = !gameManager.IsNoAdsPurchased() && gameManager.IsRewardedVideoLoaded();

		buttonYes.SetActive(!rewardAvailable);
		buttonYesAds.SetActive(rewardAvailable);
        buttonNoAds.SetActive(rewardAvailable);

        OpenWindow(loseRoundWindow);
        gameOverTimerCoroutine = StartCoroutine(GameOverTimer());
    }

    /// <summary>
    /// Counts down by frame time, filling cooldownImage from 1 toward 0. With cooldownTimer 5, the
    /// text shows 5 once ctime drops below 5, then 4 below 4, and so on, each step with a tick
    /// sound.
    /// </summary>
    IEnumerator GameOverTimer()
    {
        float ctime = cooldownTimer;
        int showTime = (int)ctime;
        while (ctime > 0)
        {
            if (showTime >= (int)ctime + 1)
            {
                gameOverTimer.text = string.Format("{0}", showTime);
                showTime = (int)ctime;
                SoundManager.Play("continueWindowTimer");
            }
            cooldownImage.fillAmount = ctime / cooldownTimer;
            ctime -= Time.deltaTime;
			yield return null;
		}

        // When the countdown runs out, the run is lost and restarts from level 0.
        ButtonContinueNo();
    }

    void StopGameOverTimer()
    {
        if (gameOverTimerCoroutine != null)
        {
            StopCoroutine(gameOverTimerCoroutine);
        }
    }

    public void ButtonContinueNo()
    {
        DisableCurrentLevel();
        Curlevel = 0;
        Continue();
        SoundManager.Play("guiTap");
    }

    public void ButtonContinueYesADS()
    {
        // Stopping the countdown first keeps it from restarting at level 0 while the video plays;
        // Continue runs as the video callback.
        StopGameOverTimer();
        gameManager.ShowRewardedVideo(Continue, "FightContinue");
    }


    public void ButtonContinueYes()
    {
        // Ignored unless the lose window is showing.
        if (!loseRoundWindow.activeInHierarchy)
        {
            return;
        }
        Continue();
        SoundManager.Play("guiTap");
    }

    /// <summary>
    /// Regenerates the level at the current Curlevel; callers that want level 0 set it first.
    /// </summary>
    void Continue()
    {
        if (continued)
            return;
        continued = true;
        StopGameOverTimer();
        CloseWindow(loseRoundWindow);
        GenerateFight();
        guiManager.SetFightTimer();
    }

    #endregion

    /// <summary>
    /// Only triggers the Animator's exit state; the window is not deactivated here.
    /// </summary>
    void CloseWindow(GameObject window)
    {
        if (!window.activeInHierarchy) return;

        guiManager.FadeScreen(false);
        window.GetComponent<Animator>().SetTrigger("exit");
    }

    void OpenWindow(GameObject window)
    {
        if (window.activeInHierarchy) return;

        guiManager.FadeScreen(true);
        window.SetActive(true);
    }

    /// <summary>
    /// Curlevel 2 with a club multiplier of 1 gives 3 * 1 * 10 = 30 coins, or 60 with ads.
    /// </summary>
    int GetRewardCount(bool ads = false)
    {
        int rewardCount = (Curlevel + 1) * gameManager.GetProfessionalClubCoinsMultiplier() * 10;
        return ads ? rewardCount * 2 : rewardCount;
    }

    /// <summary>
    /// Must run before Curlevel changes, or a different level is hidden.
    /// </summary>
    void DisableCurrentLevel()
    {
        levels[Curlevel].level.SetActive(false);
    }


    #region Timer
    public void FightModeStartTimer()
    {
        startTimerCoroutine = StartCoroutine(FightModeTimer());
    }

    /// <summary>
    /// Plays the timer sound, waits two seconds, then activates the bot and starts the fight theme.
    /// </summary>
    public IEnumerator FightModeTimer()
    {
        SoundManager.Play("timerFight");
        yield return wait2s;
        botsManager.BotActivate();
        soundController.PlayFightTheme(true, false);
    }

    void StopFightModeTimer()
    {
        if (startTimerCoroutine != null)
        {
            StopCoroutine(startTimerCoroutine);
        }
    }
    #endregion
}
