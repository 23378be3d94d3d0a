/*
 * Runs the computer opponent's knife in Fight mode. SpawnBot activates the bot chosen by level at
 * a platform. BotSwipe waits a random delay and then throws, and BotControl answers with BotThrust
 * or BotFail, each of which schedules the next throw. CheckDifficultyLevel decides before every
 * throw whether the bot uses its scripted swipe for the current platform or a random one. An
 * anti-bug coroutine restarts the bot if neither outcome arrives within 3 seconds of a throw.
 */
using UnityEngine;
using System.Collections;

public class BotsManager : MonoBehaviour {

    [SerializeField]
    private GameObject[] bots;

    [SerializeField]
    private AnimationCurve difficultyCurve;

    [SerializeField]
    private AnimationCurve losingCurve;

    [SerializeField]
    private AnimationCurve lagTimeCurve;

    [SerializeField]
    private FightPositionCounter fightPositionCounter;

    private BotControl curBotControl;

    private GameManager gameManager;
    private FightGeneration fightGeneration;
    private BotsData botsData;
    private SoundController soundController;

    private IKnivesActions curBotActions;

    private WaitForSeconds wait05s;
    private WaitForSeconds wait3s;

    private Coroutine botSwipeCoroutine;
    private Coroutine restartCoroutine;
    private Coroutine antiBugCoroutine;

    private int curLevel;
    /// <summary>
    /// The bot's progress index into its level's swipeValues; it is kept inside that array's
    /// bounds.
    /// </summary>
    private int curPlatform;

    private bool isReadyToThrust;

    private void Awake() {
        botsData = Resources.Load("BotsData/BotsData") as BotsData;

        wait05s = new WaitForSeconds(0.5f);
        wait3s = new WaitForSeconds(3);

        gameManager = ServiceProvider.GameManager;
        fightGeneration = ServiceProvider.FightGeneration;
        soundController = ServiceProvider.SoundController;

        EventManager.onKnifeThrusted += KnifeThrusted;
    }

    private void OnDestroy() {
        EventManager.onKnifeThrusted -= KnifeThrusted;
    }

    private void OnGamePlayStarted() {
        print("OnGamePlayStarted");
        if (gameManager.GetGeneratorMode() != GameMode.Fight)
            return;

        // The watchdog restarts the bot after 3 seconds unless a thrust or a fail stops it first.
        StopAntiBug();
        antiBugCoroutine = StartCoroutine(AntiBugRestart());

        if (botSwipeCoroutine != null)
            StopCoroutine(botSwipeCoroutine);

        botSwipeCoroutine = StartCoroutine(BotSwipe());
    }

    private void KnifeThrusted(Vector3 pos, bool newThrust) {
        if (gameManager.GetGeneratorMode() != GameMode.Fight)
            return;
    }

    public Transform GetCurrentBot() {
        return curBotControl.transform;
    }

    public void ResetBot() {
        if (botSwipeCoroutine != null)
            StopCoroutine(botSwipeCoroutine);

        if (restartCoroutine != null)
            StopCoroutine(restartCoroutine);

        StopAntiBug();

        if (curBotControl != null) {
            curBotControl.Restart();
            curBotControl.gameObject.SetActive(false);
        }
    }

    public void BotActivate() {
        if (botSwipeCoroutine != null)
            StopCoroutine(botSwipeCoroutine);

        botSwipeCoroutine = StartCoroutine(BotSwipe());
    }

    /// <summary>
    /// Any earlier bot is reset and hidden first; level indexes both bots and botsData.
    /// </summary>
    public void SpawnBot(Transform tr, int level) {
        ResetBot();

        var newBot = bots[level];
        curLevel = level;
        curPlatform = 0;

        CheckDifficultyLevel();

        newBot.gameObject.SetActive(true);

        if (botsData[curLevel].haveKnivesActions)
            curBotActions = newBot.GetComponent<IKnivesActions>();

        curBotControl = newBot.GetComponent<BotControl>();
        curBotControl.SpawnAtPlatform(tr, 0);
    }

    private IEnumerator BotSwipe() {
        // The delay is between 0.5 seconds and the lag curve's value at this level.
        yield return new WaitForSeconds(Random.Range(0.5f, lagTimeCurve.Evaluate(curLevel)));

        // When not ready, the throw uses random integer force components and a distance of 15..29
        // with direction -1. When ready, it uses the scripted values for the current platform.
        var swipeValues = !isReadyToThrust ? new SwipeValues(
            new Vector3(Random.Range(20, 70), Random.Range(30, 80)), -1, Random.Range(15, 30)) : botsData[curLevel].swipeValues[curPlatform];

        curBotControl.ThrowNow(swipeValues.force, swipeValues.direction, swipeValues.distance);

        soundController.PlayKnifeSwipedSound(botsData[curLevel].sound);

        // Each throw restarts the watchdog.
        StopAntiBug();
        antiBugCoroutine = StartCoroutine(AntiBugRestart());

        if (botsData[curLevel].haveKnivesActions)
            curBotActions.OnKnifeSwiped(ref swipeValues.force.y);
    }

    public void BotThrust(ref Collider thrustCollider, bool newThrust) {
        StopAntiBug();
        soundController.PlayKnifeThrustedSound(botsData[curLevel].sound);

        if (newThrust) {
            // curPlatform advances by the platform range that FightGeneration reports for the hit
            // collider, and the enemy counter is told the same amount.
            var thrustRange = fightGeneration.GetBotThrustedPlatformRange(ref thrustCollider, curPlatform);
            curPlatform += thrustRange;

            // For example, at index 3 with a range of 4 and 5 scripted swipes, the index becomes 7
            // and is clamped to 4.
            curPlatform = Mathf.Clamp(curPlatform, 0, botsData[curLevel].swipeValues.Length - 1);

            fightPositionCounter.SetEnemyCounter(thrustRange);
        }

        // Hitting the final object ends the round, and no further throw is scheduled.
        if (fightGeneration.GetFinalObjectCollider() == thrustCollider) {
            fightGeneration.LoseRound();
            return;
        }

        CheckDifficultyLevel();

        if (botSwipeCoroutine != null)
            StopCoroutine(botSwipeCoroutine);

        botSwipeCoroutine = StartCoroutine(BotSwipe());

        if (botsData[curLevel].haveKnivesActions)
            curBotActions.OnKnifeThrusted(Vector3.zero, newThrust);
    }

    public void BotFail() {
        StopAntiBug();
        soundController.PlayKnifeFailSound(botsData[curLevel].sound, false);

        if (restartCoroutine != null)
            StopCoroutine(restartCoroutine);

        // Only one pending restart is kept; the bot is put back 0.5 seconds after failing.
        restartCoroutine = StartCoroutine(BotRestart());

        if (botsData[curLevel].haveKnivesActions) {
            var failCollider = new Collider();
            curBotActions.OnGameOver(ref failCollider);
        }
    }

    private IEnumerator BotRestart() {
        yield return wait05s;
        Restart();
    }

    private void Restart() {
        CheckDifficultyLevel();

        curBotControl.Restart();

        if (botSwipeCoroutine != null)
            StopCoroutine(botSwipeCoroutine);

        botSwipeCoroutine = StartCoroutine(BotSwipe());

        if (botsData[curLevel].haveKnivesActions)
            curBotActions.OnRestart();
    }

    /// <summary>
    /// Compares the index from GetLocalPlatformIndex with the bot's platform. If the bot is behind,
    /// it is always ready. If they are level, it is ready with a chance of difficultyCurve percent;
    /// for example, a value of 40 means a roll of 0..99 under 40. If the bot is ahead, it is ready
    /// only when the roll exceeds losingCurve.
    /// </summary>
    private void CheckDifficultyLevel() {
        var localPlatform = fightGeneration.GetLocalPlatformIndex();
        if (localPlatform >= curPlatform) {
            if (localPlatform - curPlatform > 0)
                isReadyToThrust = true;
            else
                isReadyToThrust = Random.Range(0, 100) < difficultyCurve.Evaluate(curLevel);
        }
        else
            isReadyToThrust = Random.Range(0, 100) > losingCurve.Evaluate(curLevel);
    }

    private IEnumerator AntiBugRestart() {
        yield return wait3s;
        Restart();
    }

    private void StopAntiBug() {
        if (antiBugCoroutine != null)
            StopCoroutine(antiBugCoroutine);
    }
}
