/*
 * Runs a level-by-level demolition mode: it builds a per-level cache of pieces, rigidbodies and
 * breakable objects from the hierarchy, then drives each round from setup through detonation or
 * running out of attempts to a win, lose or battle-complete window. ParseObjects must run in Awake
 * before anything else, because every other method indexes the cached arrays by Curlevel, and
 * Curlevel is stored in player data. Detonation flows Explosion → WaitForExplosion → BlowUpNow →
 * WinRound → CalculateResult, which opens either the round-win window or, on the last level, the
 * battle-win window. Spent attempts flow Attempted → CheckAttempts → NeedWaitForResult → LoseRound
 * once the debris settles or a timeout is hit. Button handlers, rewarded-video callbacks and
 * purchase callbacks then refill attempts and regenerate the level. The flags alreadyExploded,
 * havedResult and continued, together with the stored coroutine handles, link these paths so each
 * step fires once per round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Scripts.Utilities;

public class BoomGeneration : MonoBehaviour
{
    #region references
    /// <summary>
    /// Each direct child of this transform is one level, and the child order sets the level order.
    /// </summary>
    [SerializeField]
    private Transform levelsTr;
    [SerializeField]
    private GameObject boomLightGo;
    [SerializeField]
    private GameObject boomRootGo;
    [SerializeField]
    private GameObject spawnPlatformGo;
    [SerializeField]
    private GameObject particlesGo;
    [SerializeField]
    private GameObject nextRoundButtonParticlesGo;

    /// <summary>
    /// Filled by ParseObjects from the children of levelsTr, with the same indexes as
    /// boomLevelsData.
    /// </summary>
    private GameObject[] levels;

    /// <summary>
    /// Passed unchanged to Rigidbody.AddExplosionForce, both for every piece of the level and for
    /// the current knife.
    /// </summary>
    [SerializeField]
    private float explosionForce, explosionRadius, explosionUpwardsModifier;

    /// <summary>
    /// Per-level cache of pieces, rigidbodies, breakable objects, dynamite and shadow plane, built
    /// once by ParseObjects.
    /// </summary>
    private BoomLevelsData[] boomLevelsData;

    [SerializeField]
    private GameObject winRoundWindow;
    [SerializeField]
    private GameObject loseRoundWindow, winBattleWindow
        , buttonYesAds, buttonYes, buttonNoAds
        , gameOverWindowIAP, gameOverWindow
        , buyRocketWindowGo, buyAttemptsWindowGo
        , skipButtonGo, freeRocketWindowGo;
    [SerializeField]
    private Text adsRewardCount, rewardCount, gameOverTimer, fullAmmoGameOver, fullAmmoBuy, rocketsBuy;
    [SerializeField]
    private Image cooldownImage;
    /// <summary>
    /// cooldownTimer is the length of the game over countdown in seconds. calculateResultTimer is
    /// the number of waited seconds after which the skip button appears. maxCalculateResultTimer is
    /// the number after which the wait for settled debris gives up.
    /// </summary>
    [SerializeField]
    private int cooldownTimer, coinsRewardAmount, calculateResultTimer, maxCalculateResultTimer
        , freeRocketAfterAttempts, freeRocketLevel;
    [SerializeField]
    private Button nextRoundAdsButton;
    [SerializeField]
    private UILevelCompletedControl uiLevelCompletedControl;
    [SerializeField]
    private RocketsControl rocketsControl;

    private GameManager gameManager;
    private GuiManager guiManager;
    private ShopManager shopManager;
    private RewardWindow rewardWindow;
    private IAPManager iapManager;

    /// <summary>
    /// Handles are kept so the Stop methods can end these coroutines when the mode is reset or a
    /// result arrives.
    /// </summary>
    private Coroutine calculateResultCoroutine, gameOverTimerCoroutine, needWaitResultCoroutine
        , waitForExplosionCoroutine; 

    /// <summary>
    /// Persisted in playerDataU7.boomLevel. The setter wraps only the exact value levels.Length
    /// back to 0, so with 5 levels, incrementing from 4 stores 0.
    /// </summary>
    private int Curlevel
    {
        get
        {
            return gameManager.playerDataU7.boomLevel;
        }
        set
        {
            if (value == levels.Length)
            {
                value = 0;
            }
            gameManager.playerDataU7.boomLevel = value;
        }
    }

    /// <summary>
    /// Cached so each yield reuses the same instance instead of allocating a new one.
    /// </summary>
    private WaitForSeconds wait1s, wait3s;

    /// <summary>
    /// Set once the dynamite has been triggered. While true, Attempted spends nothing and
    /// CheckAttempts starts no lose wait. GenerateBoom clears it.
    /// </summary>
    private bool havedResult;
    private bool needSetRecordNotify;
    /// <summary>
    /// Prices are read from the IAP manager only on the first call to GetPrice and are then left in
    /// the labels.
    /// </summary>
    private bool priceReceived;
    private int curLevelAttempts;
    #endregion

    /// <summary>
    /// Services are fetched first because ContinueBoom and the later calls depend on them.
    /// ParseObjects must finish before any Curlevel-indexed lookup runs.
    /// </summary>
    private void Awake()
    {
        gameManager = ServiceProvider.GameManager;
        guiManager = ServiceProvider.GuiManager;
        shopManager = ServiceProvider.ShopManager;
        rewardWindow = ServiceProvider.RewardWindow;
        iapManager = ServiceProvider.IAPManager;
        EventManager.onContinueBoom += ContinueBoom;
        wait1s = new WaitForSeconds(1f);
        wait3s = new WaitForSeconds(3f);
        ParseObjects();
        uiLevelCompletedControl.Init();
        instance = this;
    }

    private void GetPrice()
    {
        if (priceReceived)
        {
            return;
        }
        fullAmmoGameOver.text = iapManager.GetLocalizedPrice(Purchase.BoomAttempts, true);
        fullAmmoBuy.text = iapManager.GetLocalizedPrice(Purchase.BoomAttempts, true);
        rocketsBuy.text = iapManager.GetLocalizedPrice(Purchase.BoomRockets, true);
        priceReceived = true;
    }

    /// <summary>
    /// Attempts are checked before the respawn, so a player who has run out starts the lose wait
    /// instead of getting another throw.
    /// </summary>
    private void ContinueBoom()
    {
        CheckAttempts();
        FirstGeneration(spawnPlatformGo.transform);
    }

    /// <summary>
    /// Start game mode
    /// </summary>
    public void GenerateStart()
    {
        // The root is activated before the level is shown, and attempts are refilled to full on
        // each start.
        ChangeActivity();
        SetAttempts();
        GenerateBoom();
        boomLightGo.SetActive(true);
    }

    /// <summary>
    /// Stop game mode
    /// </summary>
    public void ResetGenerator()
    {
        // All four coroutines are stopped before the level is disabled, so none of them can open a
        // window or change state on a hidden level.
        ChangeActivity(false);
        boomLightGo.SetActive(false);
        StopGameOverTimerCoroutine();
        StopCalculateCoroutine();
        StopWaitExplosionCoroutine();
        StopNeedWaitResultCoroutine();
        DisableCurrentLevel();
    }

    private void ChangeActivity(bool value = true)
    {
        boomRootGo.SetActive(value);
    }

    /// <summary>
    /// A count of 0 means a full refill: 6 with attemptsPower, otherwise 3. Any other value is used
    /// as is, so Continue's SetAttempts(1) gives exactly one throw.
    /// </summary>
    private void SetAttempts(int count = 0)
    {
        if (count == 0)
        {
            gameManager.BoomAttempt = (gameManager.playerDataU7.attemptsPower) ? 6 : 3;
            return;
        }
        gameManager.BoomAttempt = count;
    }

    private void GenerateBoom()
    {
        // Clearing havedResult makes throws count again. A pending result calculation from the
        // previous round is stopped before the level is shown.
        havedResult = false;
        skipButtonGo.SetActive(false);
        StopCalculateCoroutine();
        levels[Curlevel].SetActive(true);
        FirstGeneration(spawnPlatformGo.transform);
        if (needSetRecordNotify)
        {
            guiManager.SetNewRecordNotify(true);
            needSetRecordNotify = false;
        }
    }

    private void FirstGeneration(Transform tr)
    {
        EventManager.FirstGeneration(tr);
    }

    /// <summary>
    /// Guards Explosion so the dynamite fires once per level setup. ResetObjects clears it.
    /// </summary>
    bool alreadyExploded;

    public void Explosion()
    {
        // Setting havedResult here, before the one-second fuse, stops a throw landing during the
        // fuse from spending an attempt or starting the lose wait.
        if (alreadyExploded)
        {
            return;
        }
        alreadyExploded = true;
        havedResult = true;
        waitForExplosionCoroutine = StartCoroutine(WaitForExplosion());
    }

    IEnumerator WaitForExplosion()
    {
        // The dynamite animation and fuse sound play, one second passes, and then the blast is
        // applied. The daily quest is counted after the blast.
        boomLevelsData[Curlevel].dynamiteAnimator.SetTrigger("Action");
        SoundManager.Play("tntStart");
        yield return wait1s;
        BlowUpNow();
        DailyQuestsControl.Instance.BoomTnt();
    }

    private void BlowUpNow()
    {
        // Every rigidbody of every piece is pushed away from the dynamite's position, breakable
        // objects are broken with a force of 10, and particles are placed there. The dynamite and
        // the shadow plane are hidden. The round counts as won as soon as this runs, wherever the
        // pieces land.
        BoomObject[] boomObjects = boomLevelsData[Curlevel].boomObjects;
        IBoomCrashedObjects[]  crashedObjects = boomLevelsData[Curlevel].crashedObjects;
        Transform explosionTarget = boomLevelsData[Curlevel].explosionTransform;
        // Hides the dynamite model. This is the first child of the piece named BoomDynamite.
        explosionTarget.gameObject.SetActive(false);

        for (int i = 0; i < boomObjects.Length; i++)
        {
            for (int j = 0; j < boomObjects[i].rigidbodys.Length; j++)
            {
                boomObjects[i].rigidbodys[j].AddExplosionForce(explosionForce, explosionTarget.position, explosionRadius, explosionUpwardsModifier);
            }
        }

        for (int i = 0; i < crashedObjects.Length; i++)
        {
            crashedObjects[i].Break(10f, null);
        }

        particlesGo.transform.position = explosionTarget.position;
        particlesGo.SetActive(true);

        boomLevelsData[Curlevel].shadowPlaneGo.SetActive(false);

        EventManager.KnifeNeedFall();
        gameManager.GetCurrentKnifeRig().AddExplosionForce(explosionForce, explosionTarget.position, explosionRadius, explosionUpwardsModifier);
        SoundManager.Play("tntExplosion");
        BoomEffects();

        WinRound();
    }

    public void BoomEffects()
    {
        gameManager.CameraShake();
        guiManager.FlashLight();
    }

    /// <summary>
    /// Puts the level back for another round. Rigidbodies are stopped and put to sleep, each direct
    /// child of every piece returns to its parent's origin with no rotation, and breakable objects
    /// restart. The piece transforms themselves are not moved.
    /// </summary>
    private void ResetObjects()
    {
        BoomObject[] boomObjects = boomLevelsData[Curlevel].boomObjects;
        IBoomCrashedObjects[] crashedObjects = boomLevelsData[Curlevel].crashedObjects;

        boomLevelsData[Curlevel].explosionTransform.gameObject.SetActive(true);
        boomLevelsData[Curlevel].shadowPlaneGo.gameObject.SetActive(true);

        for (int i = 0; i < boomObjects.Length; i++)
        {
            for (int j = 0; j < boomObjects[i].rigidbodys.Length; j++)
            {
                boomObjects[i].rigidbodys[j].velocity = Vector3.zero;
                boomObjects[i].rigidbodys[j].angularVelocity = Vector3.zero;
                boomObjects[i].rigidbodys[j].Sleep();
            }

            foreach (Transform tr in boomObjects[i].transform)
            {
                tr.localPosition = Vector3.zero;
                tr.localRotation = Quaternion.identity;
            }
        }

        for (int i = 0; i < crashedObjects.Length; i++)
        {
            crashedObjects[i].Restart();
        }
        alreadyExploded = false;
    }

    /// <summary>
    /// No floor is applied, so the count can drop below zero. CheckAttempts tests for &lt;= 0, so
    /// such a count still means the player is out.
    /// </summary>
    public void Attempted()
    {
        if (havedResult)
        {
            return;
        }
        gameManager.BoomAttempt--;
    }

    public void CheckAttempts()
    {
        // With no attempts left, the lose window is not shown at once. It waits until the debris
        // settles or the timeout is reached. A dynamite already lit wins the round, so no wait starts.
        if (gameManager.BoomAttempt <= 0 && !havedResult)
        {
            needWaitResultCoroutine = StartCoroutine(NeedWaitForResult());
        }
    }

    /// <summary>
    /// get current crashed objects
    /// </summary>
    /// <returns></returns>
    public IBoomCrashedObjects[] GetCurrentCrashedObjects()
    {
        // Returns the cached array itself, so callers see the live per-level data.
        return boomLevelsData[Curlevel].crashedObjects;
    }

    /// <summary>
    /// some info about current lvl level
    /// </summary>
    /// <returns></returns>
    public BoomObject[] GetCurrentBoomObjects()
    {
        return boomLevelsData[Curlevel].boomObjects;
    }

    IEnumerator NeedWaitForResult()
    {
        // Polls once a second. For example, with calculateResultTimer 3 and
        // maxCalculateResultTimer 10, the skip button appears after the 4th second, and the loop
        // gives up after the 11th second. If every body is already asleep at the first check, the
        // round is lost at once.
        int secondsWaited = 0;
        while (!AllRigsSlep())
        {
            yield return wait1s;
            secondsWaited += 1;
            if (secondsWaited > calculateResultTimer)
            {
                skipButtonGo.SetActive(true);
            }

            if (secondsWaited > maxCalculateResultTimer)
            {
                break;
            }
        }
        LoseRound();
    }

    public void ButtonSkipResult()
    {
        // Stopping the wait first keeps LoseRound from running a second time when the coroutine
        // ends.
        if (needWaitResultCoroutine != null)
        {
            StopCoroutine(needWaitResultCoroutine);
        }
        LoseRound();
    }

    /// <summary>
    /// True only when every rigidbody of every piece on the current level is sleeping, which
    /// happens sooner because ParseObjects raises the sleep threshold. A level with no rigidbodies
    /// counts as settled.
    /// </summary>
    private bool AllRigsSlep()
    {
        BoomLevelsData thisLevel = boomLevelsData[Curlevel];

        for (int i = 0; i < thisLevel.boomObjects.Length; i++)
        {
            BoomObject boomObject = thisLevel.boomObjects[i];
            for (int j = 0; j < boomObject.rigidbodys.Length; j++)
            {
                if (!boomObject.rigidbodys[j].IsSleeping())
                {
                    return false;
                }
            }
        }
        return true;
    }

    private void StopNeedWaitResultCoroutine()
    {
        if (needWaitResultCoroutine != null)
        {
            StopCoroutine(needWaitResultCoroutine);
        }
        // Hides the skip button even when no wait was running.
        skipButtonGo.SetActive(false);
    }

    bool alreadyLosed;

    #region роутинг экранов

    /// <summary>
    /// Must run before Curlevel changes, because ResetObjects and the deactivation both use the
    /// current index.
    /// </summary>
    private void DisableCurrentLevel()
    {
        alreadyLosed = false;
        ResetObjects();
        particlesGo.SetActive(false);
        levels[Curlevel].SetActive(false);
    }

    public void OpenWindow(GameObject window)
    {
        // Returns early so the fade is not applied twice for a window that is already shown.
        if (window.activeInHierarchy)
        {
            return;
        }
        guiManager.FadeScreen(true);
        window.SetActive(true);
    }

    public void CloseWindow(GameObject window)
    {
        if (!window.activeInHierarchy)
        {
            return;
        }
        guiManager.FadeScreen(false);
        // The window is hidden through its Animator's exit trigger, not deactivated here, so the
        // window needs an Animator component.
        window.GetComponent<Animator>().SetTrigger("exit");
    }

    public void WinRound()
    {
        // Stops the lose wait so a round that is won cannot also be lost.
        StopNeedWaitResultCoroutine();
        // The last level shows only the battle win window, which CalculateResult opens.
        if (Curlevel != levels.Length - 1)
        {
            OpenWindow(winRoundWindow);
        }
        calculateResultCoroutine = StartCoroutine(CalculateResult());
    }

    /// <summary>
    /// skip an update and await for window appear
    /// then make window stuff
    /// </summary>
    /// <returns></returns>
    IEnumerator CalculateResult()
    {
        // The float is not a delay. Unity resumes the coroutine on the next frame for any value
        // other than its own yield instructions.
        yield return 0.1f;

        SoundManager.Play("levelUpWindow");
        CheckOpenedWindows();

        if (Curlevel == levels.Length - 1)
        {
            WinBattle();
            yield break;
        }

        // The plain and doubled rewards are shown side by side. The ad button is shown only while
        // a rewarded video is loaded.
        rewardCount.text = $"{GetRewardCount()}";
        adsRewardCount.text = $"{GetRewardCount(true)}";
        nextRoundAdsButton.gameObject.SetActive(gameManager.IsRewardedVideoLoaded());

        uiLevelCompletedControl.UpdateState(Curlevel);

        // Repeats the open from WinRound. OpenWindow returns early when the window is already
        // active, so this only matters if it was closed in the meantime.
        OpenWindow(winRoundWindow);
    }

    private void StopCalculateCoroutine()
    {
        if (calculateResultCoroutine != null)
        {
            StopCoroutine(calculateResultCoroutine);
        }
    }

    private void StopWaitExplosionCoroutine()
    {
        if (waitForExplosionCoroutine != null)
        {
            StopCoroutine(waitForExplosionCoroutine);
        }
    }

    private void WinBattle()
    {
        if (gameManager.playerDataU1.sound)
        {
            // The handle is kept so ButtonTakeReward can stop the looped sound. It stays null when
            // sound is off.
            soundLinkSalut = SoundManager.PlayLooped("giftSalut");
        }
        OpenWindow(winBattleWindow);
    }

    /// <summary>
    /// The ad reward is twice the current stat, for example 15 plain or 30 with a video.
    /// </summary>
    public int GetRewardCount(bool ads=false)
    {
        if (ads)
        {
            return gameManager.GetActualNumberStat() * 2;
        }
        return gameManager.GetActualNumberStat();
    }

    public void ButtonNextRound(bool withAds)
    {
        Debug.LogError("D12");
        // With no video loaded, an ad request falls back to the plain reward. With a video, paying
        // and advancing happen later, in TakeAdsReward.
        if (withAds && gameManager.IsRewardedVideoLoaded())
        {
            gameManager.ShowRewardedVideo(TakeAdsReward,"BoomReward");
        }
        else
        {
            gameManager.SetMoney(GetRewardCount());
            NextRound();
        }
        SoundManager.Play("guiTap");
    }

    private void TakeAdsReward()
    {
        gameManager.SetMoney(GetRewardCount(true));
        NextRound();
    }

    public void NextRound()
    {
        // The order matters: the window is closed, the old level is disabled while Curlevel still
        // points at it, and then the index is increased (wrapping to 0 after the last level),
        // attempts are refilled and the new level is built.
        CloseWindow(winRoundWindow);
        DisableCurrentLevel();
        Curlevel++;
        SetAttempts();
        GenerateBoom();
        gameManager.ResetStats(true);
    }

    public void ButtonTakeReward()
    {
        // A knife is granted while the shop has reward weapons left, and coinsRewardAmount coins
        // are granted otherwise.
        bool isRewardsAvailable = shopManager.IsAvailableRewardWeapons();

        PrizeParams prize = new PrizeParams();

        if (isRewardsAvailable)
        {
            prize.knifeIndex = shopManager.TakeFightRewardIndex();
            prize.prizeType = PrizeType.Knife;
        }
        else
        {
            prize.coinsAmount = coinsRewardAmount;
            prize.prizeType = PrizeType.Money;
        }

        CloseWindow(winBattleWindow);
        SoundManager.Stop(soundLinkSalut, false);
        soundLinkSalut = null;
        // The finished level is disabled before Curlevel is set back to 0 for the next battle.
        DisableCurrentLevel();
        Curlevel = 0;
        rewardWindow.ButtonCollectGift(prize, null);
        SoundManager.Play("guiTap");
    }

    public void LoseRound()
    {
        // Clearing continued allows one continue for this loss. Players with attemptsPower get the
        // plain game over window, and others get the purchase variant.
        continued = false;
        OpenWindow(gameManager.playerDataU7.attemptsPower ? gameOverWindow : gameOverWindowIAP);
    }

    private void CheckOpenedWindows()
    {
        // Open purchase windows are closed so they do not stay over the result window.
        if (buyAttemptsWindowGo.activeInHierarchy)
        {
            CloseAttemptsBuyWindow();
        }

        if (buyRocketWindowGo.activeInHierarchy)
        {
            CloseRocketsBuyWindow();
        }
    }

    /// <summary>
    /// game over timer with changed time labels and sounds
    /// </summary>
    /// <returns></returns>
    IEnumerator GameOverTimer()
    {
        // Counts down from cooldownTimer using frame time. The label changes when t drops below
        // the next whole number. For example, with 5, the label reads 5 once t falls below 5 and
        // reads 1 while t is between 0 and 1. It never shows 0 before the timeout declines the
        // continue.
        float t = cooldownTimer;
        int intTime = (int)t;
        while (t > 0f)
        {
            if (intTime >= (int)t+1)
            {
                gameOverTimer.text = $"{intTime}";
                intTime = (int)t;
                SoundManager.Play("continueWindowTimer");
            }
            cooldownImage.fillAmount = t/ cooldownTimer;
            t -= Time.deltaTime;
            yield return null;
        }
        ButtonContinueNo();
    }

    private void StopGameOverTimerCoroutine()
    {
        if (gameOverTimerCoroutine != null)
        {
            StopCoroutine(gameOverTimerCoroutine);
        }
    }

    public void ButtonContinueNo()
    {
        // Declining rebuilds the same level from scratch, with full attempts and reset stats.
        DisableCurrentLevel();
        StopGameOverTimerCoroutine();
        CloseWindow(loseRoundWindow);
        SetAttempts();
        GenerateBoom();
        gameManager.ResetStats(true);
        SoundManager.Play("guiTap");
    }

    public void ButtonContinueYesADS()
    {
        Debug.LogError("D13");
        // The countdown is stopped before the video so it cannot decline the continue while the ad
        // plays. Continue runs as the video callback.
        StopGameOverTimerCoroutine();
        gameManager.ShowRewardedVideo(Continue,"BoomContinue");
    }

    public void ButtonContinueYes()
    {
        // Ignores the press unless the lose window is actually shown.
        if (!loseRoundWindow.activeInHierarchy)
        {
            return;
        }
        Continue();
        SoundManager.Play("guiTap");
    }

    bool continued;

    private void Continue()
    {
        // This flag lets a continue through only once for each lost round; LoseRound sets it
        // back to false.
        if (continued) { return; }
        continued = true;
        StopGameOverTimerCoroutine();
        CloseWindow(loseRoundWindow);
        // Exactly one throw is granted. DisableCurrentLevel is not called, so the level is not
        // reset and pieces stay where they fell.
        SetAttempts(1);
        GenerateBoom();
    }

    public void ButtonGameOverRestart()
    {
        DisableCurrentLevel();
        // Uses the same attemptsPower test as LoseRound to close whichever window that method
        // opened.
        if (!gameManager.playerDataU7.attemptsPower)
        {
            CloseWindow(gameOverWindowIAP);
        }
        else
        {
            CloseWindow(gameOverWindow);
        }
        
        SetAttempts();
        GenerateBoom();
        gameManager.ResetStats(true);
        SoundManager.Play("guiTap");
    }

    public void ButtonGetFullAmmo()
    {
        iapManager.PurchaseBoomAttempts(BuyFullAmmoComplete);
        SoundManager.Play("guiTap");
    }

    private void BuyFullAmmoComplete()
    {
        // Runs as the purchase callback. It refills attempts and regenerates without calling
        // DisableCurrentLevel first.
        CloseWindow(gameOverWindowIAP);
        SetAttempts();
        GenerateBoom();
    }

    private void SetFreeRocketWindow()
    {
        StopNeedWaitResultCoroutine();
        OpenWindow(freeRocketWindowGo);
    }

    public void ButtonGetFreeRocket()
    {
        CloseWindow(freeRocketWindowGo);
        rocketsControl.LaunchFreeRocket();
        SoundManager.Play("guiTap");
    }

    public void SetBuyRocketsWindow()
    {
        GetPrice();
        SoundManager.Play("guiTap");
        OpenWindow(buyRocketWindowGo);
    }

    public void CloseRocketsBuyWindow()
    {
        CloseWindow(buyRocketWindowGo);
    }

    public void BuyRockets()
    {
        iapManager.PurchaseBoomRockets(BuyRocketsComplete);
    }

    private void BuyRocketsComplete()
    {
        // The rocket count in player data is set to 4, not added to.
        gameManager.playerDataU7.boomRocketsCount = 4;
        rocketsControl.EnableRockets();
        CloseWindow(buyRocketWindowGo);
    }

    public void SetBuyAttemptsWindow()
    {
        // Players who already own attemptsPower are never offered this purchase.
        if (gameManager.playerDataU7.attemptsPower)
        {
            return;
        }
        GetPrice();
        OpenWindow(buyAttemptsWindowGo);
        SoundManager.Play("guiTap");
    }

    public void ButtonBuyAttempts()
    {
        iapManager.PurchaseBoomAttempts(BuyAttemptsComplete);
        SoundManager.Play("guiTap");
    }

    private void BuyAttemptsComplete()
    {
        // Only the attempts are refilled; the level is not regenerated.
        CloseAttemptsBuyWindow();
        SetAttempts();
        DailyQuestsControl.Instance.BoomAmmo();
    }

    public void CloseAttemptsBuyWindow()
    {
        CloseWindow(buyAttemptsWindowGo);
    }
    #endregion

    #region просеивание объектов из иерархии
    [ContextMenu("ParseObjects")]
    private void ParseObjects()
    {
        // One list is reused for every level and cleared after each level's array is taken from
        // it.
        List<IBoomCrashedObjects> tempCrashedObjectsList = new List<IBoomCrashedObjects>();
        levels = new GameObject[levelsTr.childCount];
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i] = levelsTr.GetChild(i).gameObject;
        }

        boomLevelsData = new BoomLevelsData[levelsTr.childCount];
        for (int i = 0; i < boomLevelsData.Length; i++)
        {
            boomLevelsData[i] = new BoomLevelsData();
            // Each direct child of a level is treated as one piece. Its rigidbodies are collected
            // from the whole subtree, inactive ones included.
            boomLevelsData[i].boomObjects = new BoomObject[levels[i].transform.childCount];

            for (int j = 0; j < boomLevelsData[i].boomObjects.Length; j++)
            {
                boomLevelsData[i].boomObjects[j] = new BoomObject();
                boomLevelsData[i].boomObjects[j].transform = levels[i].transform.GetChild(j);
                boomLevelsData[i].boomObjects[j].rigidbodys = boomLevelsData[i].boomObjects[j].transform.GetComponentsInChildren<Rigidbody>(true);
                foreach (var r in boomLevelsData[i].boomObjects[j].rigidbodys)
                {
                    // A higher threshold than Unity's default lets pieces fall asleep sooner,
                    // which shortens the wait in NeedWaitForResult.
                    r.sleepThreshold = .5f;
                }
                // Every level needs a child named BoomDynamite whose first child is the blast
                // point. Without it, the explosion lookups on that level fail.
                if (boomLevelsData[i].boomObjects[j].transform.name == "BoomDynamite")
                {
                    boomLevelsData[i].explosionTransform = boomLevelsData[i].boomObjects[j].transform.GetChild(0);
                    boomLevelsData[i].dynamiteAnimator = boomLevelsData[i].explosionTransform.GetComponentInChildren<Animator>();
                }
                if (boomLevelsData[i].boomObjects[j].transform.name == "ShadowPlane")
                {
                    boomLevelsData[i].shadowPlaneGo = boomLevelsData[i].boomObjects[j].transform.gameObject;
                }

                // Only a component on the piece's own transform is found, not one on its children.
                IBoomCrashedObjects crashedObject = boomLevelsData[i].boomObjects[j].transform.GetComponent<IBoomCrashedObjects>();
                if (crashedObject != null)
                {
                    tempCrashedObjectsList.Add(crashedObject);
                }
            }
            boomLevelsData[i].crashedObjects = tempCrashedObjectsList.ToArray();
            tempCrashedObjectsList.Clear();
        }
        print("ParseObjectsCompleted");
    }
    #endregion

    private void Start()
    {
        // Deactivates the child at index 6 of the purchase game over window when the scene starts.
        gameOverWindowIAP.transform.GetChild(6).gameObject.SetActive(false);
    }

    #region reward window fields
    /// <summary>
    /// Handle of the looped battle-win sound. It is null when no such sound is playing.
    /// </summary>
    int? soundLinkSalut;
    #endregion

    #region instance holder
    /// <summary>
    /// Assigned in Awake, so the most recently awakened instance is the one held here.
    /// </summary>
    public static BoomGeneration instance;
    #endregion
}
