/*
 * Drives the daily quest panel: it builds card views from a fixed child hierarchy, mirrors the
 * current day's quests into them, and handles the play, skip, reward and total-reward buttons.
 * Awake looks up services and calls Init, which caches each card's components and then restores
 * per-card skipped flags from the game save. OnEnable refreshes the cards each time the panel
 * opens. Reward buttons start coroutines that fly coin particles to a target, then credit money,
 * mark the quest or total reward as received, refresh and save. Card i is always paired with quest
 * i from DailyQuestsControl, so the day must have at least as many quests as there are cards.
 */
using System.Collections;
using System.Collections.Generic;
using Scripts.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Cached references to one card's UI parts, filled in Init by child name; skipped hides the card's
/// ads button in UpdateCards and is set only when a skip goes through the video path.
/// </summary>
[System.Serializable]
internal class DailyQuestCard
{
    public Text descriptionText;
    public GameObject descriptionGo;
    public RectTransform progressFill;
    public Text progresCount;
    public GameObject playButton;
    public GameObject adsButton;
    public GameObject getButton;
    public Text rewardCountText;
    public GameObject completeInfo;
    public GameObject baseInfo;
    public Text timerText;
    public Image image;
    public TextStrikethrough striked;
    public bool skipped;
}

/// <summary>
/// Saved form of one card's skipped flag; the save list is kept in card order.
/// </summary>
[System.Serializable]
public class DailyQuestCardSaveData
{
    public bool skipped;


    public DailyQuestCardSaveData(bool skipped)
    {
        this.skipped = skipped;
    }
}

public class DailyQuestUIManager : MonoBehaviour
{
    private GameManager gameManager;
    private GuiManager guiManager;

    [SerializeField] private GameObject cardsGroup;
    [SerializeField] private GameObject congratsGroup;

    [SerializeField] private GameObject coinsParticlesGo;

    [SerializeField] private Transform getTotalRewardButtonGo;

    /// <summary>
    /// Built in Init from the children of cardsGroup, so array index, child index and quest index
    /// all match.
    /// </summary>
    private DailyQuestCard[] dailyQuestCards;

    private ParticleSystem coinsParticleSystem;
    [SerializeField] private AnimationCurve coinsMovingCurve;
    [SerializeField] private Transform coinsTarget;
    private DailyQuestDragControl dailyQuestDragControl;

    [SerializeField] private DailyQuestButtonNotifyControl dailyQuestButtonNotifyControl;

    [SerializeField] private DailyQuestNotifyControl dailyQuestNotifyControl;

    [SerializeField] private Text totalRewardText;

    /// <summary>
    /// Amount credited by the total reward and also shown in totalRewardText.
    /// </summary>
    [SerializeField] private int totalRewardCount;

    private Coroutine rewardCoroutine;
    private Coroutine totalRewardCoroutine;

    /// <summary>
    /// Time of the curve's last key, used as the length of the coin flight in seconds; the curve
    /// must have at least one key for Awake to read it.
    /// </summary>
    private float coinsMovingCurveLength;

    /// <summary>
    /// Set by ButtonSetQuestMode and read by ButtonPlayQuestMode, so the set call has to come first
    /// for the right quest to be played.
    /// </summary>
    private int currentCardId;
    /// <summary>
    /// When true, a skip is granted without a video and the card's skipped flag is cleared instead
    /// of set.
    /// </summary>
    [HideInInspector] public bool disableAdsForSkip;
    /// <summary>
    /// These two flags block a second reward coroutine while one runs; OnDisable clears them
    /// because deactivating the object stops its coroutines before they can reset the flags.
    /// </summary>
    private bool rewardInProgress;
    private bool totalRewardInProgress;
    /// <summary>
    /// Set when a reset arrives before Init has built the cards, so the next LoadCardsData leaves
    /// every flag at false instead of loading saved ones.
    /// </summary>
    private bool needResetSkipData;

    private List<DailyQuest> CurrentDayQuests
    {
        get { return Singleton<DailyQuestsControl>.Instance.CurrentDayQuests; }
    }

    /// <summary>
    /// Also true for an empty quest list, since nothing sets the flag to false.
    /// </summary>
    private bool IsAllQuestsRewarded
    {
        get
        {
            bool allRewarded = true;
            foreach (DailyQuest item in CurrentDayQuests)
            {
                if (!item.rewarded)
                    allRewarded = false;
            }

            return allRewarded;
        }
    }


    private void Awake()
    {
        gameManager = ServiceProvider.GameManager;
        guiManager = ServiceProvider.GuiManager;

        dailyQuestDragControl = GetComponent<DailyQuestDragControl>();
        coinsMovingCurveLength = coinsMovingCurve.keys[coinsMovingCurve.length - 1].time;
        coinsParticleSystem = coinsParticlesGo.GetComponent<ParticleSystem>();
        Init();
    }


    private void OnEnable()
    {
        // Runs on every opening of the panel, not only the first.
        SoundManager.Play("dailyQuestsOpen");
        dailyQuestNotifyControl.CloseNotify();
        UpdateCards();
    }

    private void OnDisable()
    {
        coinsParticlesGo.SetActive(false);
        rewardInProgress = false;
        totalRewardInProgress = false;
    }


    private void Init()
    {
        // Each child must contain CompleteInfo/TimerText, BaseInfo with DescriptionText, Progress,
        // GetButton, PlayButton, AdsButton and RewardGroup/CountText, plus QuestsImage; the
        // lookups chain on Find results with no null checks.
        dailyQuestCards = new DailyQuestCard[cardsGroup.transform.childCount];
        for (int i = 0; i < dailyQuestCards.Length; i++)
        {
            var cardTransform = cardsGroup.transform.GetChild(i);

            dailyQuestCards[i] = new DailyQuestCard();

            var completeInfo = cardTransform.Find("CompleteInfo");
            dailyQuestCards[i].completeInfo = completeInfo.gameObject;
            dailyQuestCards[i].timerText = completeInfo.Find("TimerText").GetComponent<Text>();

            var baseInfo = cardTransform.Find("BaseInfo");
            dailyQuestCards[i].baseInfo = baseInfo.gameObject;
            var descriptionText = baseInfo.Find("DescriptionText");

            dailyQuestCards[i].descriptionGo = descriptionText.gameObject;
            dailyQuestCards[i].descriptionText = descriptionText.GetComponent<Text>();
            dailyQuestCards[i].striked = descriptionText.GetComponent<TextStrikethrough>();

            dailyQuestCards[i].progressFill =
                baseInfo.Find("Progress").GetChild(0).GetChild(0).Find("Fill").GetComponent<RectTransform>();
            dailyQuestCards[i].progresCount = baseInfo.Find("Progress").GetChild(0).Find("Count").GetComponent<Text>();

            dailyQuestCards[i].getButton = baseInfo.Find("GetButton").gameObject;
            dailyQuestCards[i].playButton = baseInfo.Find("PlayButton").gameObject;
            dailyQuestCards[i].adsButton = baseInfo.Find("AdsButton").gameObject;

            dailyQuestCards[i].rewardCountText = baseInfo.Find("RewardGroup").Find("CountText").GetComponent<Text>();
            dailyQuestCards[i].image = cardTransform.Find("QuestsImage").GetComponent<Image>();
        }

        totalRewardText.text = totalRewardCount.ToString();

        LoadCardsData();
    }


    /// <summary>
    /// Rebuilds the whole list, so after saving its length equals the card count.
    /// </summary>
    private void SaveCardsData()
    {
        gameManager.dailyQuestsSaveData.currentDayCards.Clear();

        for (int i = 0; i < dailyQuestCards.Length; i++)
        {
            var cardSaveData = new DailyQuestCardSaveData(dailyQuestCards[i].skipped);
            gameManager.dailyQuestsSaveData.currentDayCards.Add(cardSaveData);
        }
    }


    private void LoadCardsData()
    {
        if (needResetSkipData)
        {
            needResetSkipData = false;
            return;
        }

        // Iterates over the saved entries, so the save may hold fewer entries than there are cards
        // but not more.
        for (int i = 0; i < gameManager.dailyQuestsSaveData.currentDayCards.Count; i++)
        {
            dailyQuestCards[i].skipped = gameManager.dailyQuestsSaveData.currentDayCards[i].skipped;
        }
    }


    /// <summary>
    /// Can be called before Awake; in that case the reset is deferred through needResetSkipData.
    /// </summary>
    public void ResetCardsSkippedData()
    {
        if (dailyQuestCards == null)
        {
            needResetSkipData = true;
            return;
        }

        for (int i = 0; i < dailyQuestCards.Length; i++)
        {
            dailyQuestCards[i].skipped = false;
        }

        SaveCardsData();
    }


    public void UpdateCards()
    {
        // Skipped while hidden, since OnEnable calls it again on opening.
        if (!gameObject.activeInHierarchy)
            return;

        // The congrats view replaces the cards only after every quest is rewarded and before the
        // total reward is taken; once it is taken, the cards show again with their completed
        // state.
        bool showCongrats = IsAllQuestsRewarded && !gameManager.dailyQuestsSaveData.totalRewardReceived;
        cardsGroup.SetActive(!showCongrats);
        congratsGroup.SetActive(showCongrats);

        for (int i = 0; i < dailyQuestCards.Length; i++)
        {
            DailyQuestCard card = dailyQuestCards[i];
            DailyQuest quest = CurrentDayQuests[i];

            card.baseInfo.SetActive(!quest.rewarded);
            card.completeInfo.SetActive(quest.rewarded);

            // The ads skip appears only for an unfinished quest, with a video loaded, on a card
            // not already skipped.
            card.adsButton.SetActive(!quest.completed
                                     && gameManager.IsRewardedVideoLoaded()
                                     && !card.skipped);

            card.getButton.SetActive(quest.completed);

            card.descriptionText.text =
                string.Format(Singleton<LocalizationManager>.Instance.GetTextByKey(quest.description), quest.count);
            // Progress is clamped for display, so progress 7 of count 5 shows "5/5", and
            // InverseLerp likewise caps the fill scale at 1.
            card.progresCount.text = $"{Mathf.Clamp(quest.progress, 0, quest.count)}/{quest.count}";

            card.progressFill.localScale =
                new Vector3(Mathf.InverseLerp(0, quest.count, quest.progress), 1f, 1f);

            card.rewardCountText.text = quest.reward.ToString();

            card.image.sprite = quest.image;

            // Strike-through marks a quest that is done but whose reward is not yet collected.
            card.striked.Enabled = quest.completed && !quest.rewarded;

            card.descriptionGo.SetActive(true);
        }

        dailyQuestButtonNotifyControl.UpdateNotify();
        Singleton<DailyQuestsControl>.Instance.SaveQuests();
    }


    public void ButtonPlayQuestMode(BaseEventData eventData)
    {
        PointerEventData pointer = (PointerEventData) eventData;
        // Ignores a pointer release that ends a drag of the panel.
        if (pointer.dragging)
            return;

        if (guiManager.IsAnyModalWindowOpened())
            guiManager.ButtonCloseGoldenShop();

        // Quest id 30 opens the weapons screen and 31 the achievements screen; any other id is a
        // game-mode quest.
        DailyQuest currentCardQuest = CurrentDayQuests[currentCardId];
        // Shop Buy quest
        if (currentCardQuest.id == 30)
        {
            if (guiManager.GetCurrentGuiState() != GuiState.Weapons)
                guiManager.ButtonWeapons();
        }
        // Achievment get quest
        else if (currentCardQuest.id == 31)
        {
            if (guiManager.GetCurrentGuiState() != GuiState.Achivments)
                guiManager.ButtonAchivments();
        }
        // Game mode quest
        else
        {
            // Because && binds tighter than ||, a restart happens when the mode differs, or when
            // the state is neither GamePlay nor GameOver; in GamePlay with the same mode nothing
            // restarts.
            if (gameManager.GetGeneratorMode() != currentCardQuest.mode
                || guiManager.GetCurrentGuiState() != GuiState.GamePlay
                                                   && guiManager.GetCurrentGuiState() != GuiState.GameOver)
            {
                guiManager.ButtonPlay();
                gameManager.SetNewMode(currentCardQuest.mode);
            }
        }

        dailyQuestDragControl.CloseDailyQuests();
    }


    public void ButtonSetQuestMode(int id)
    {
        currentCardId = id;
    }


    public void ButtonGetQuestReward(int id)
    {
        // Only one quest reward can run at a time across all cards, and a rewarded quest is never
        // paid twice.
        if (CurrentDayQuests[id].rewarded
            || rewardInProgress)
            return;

        guiManager.SoundTap();
        rewardInProgress = true;
        rewardCoroutine = StartCoroutine(GetQuestReward(id));
    }


    public void ButtonGetTotalReward()
    {
        if (gameManager.dailyQuestsSaveData.totalRewardReceived
            || totalRewardInProgress)
            return;

        guiManager.SoundTap();
        totalRewardInProgress = true;
        totalRewardCoroutine = StartCoroutine(GetTotalReward());
    }


    public void ButtonSkipByAdsQuest(int id)
    {
        if (disableAdsForSkip)
        {
            GetSkipReward(id);
            return;
        }

        guiManager.SoundTap();
        // The skip is granted only from the rewarded video callback.
        gameManager.ShowRewardedVideo(() => { GetSkipReward(id); }, "SkipDailyQuest");
    }


    private void GetSkipReward(int id)
    {
        dailyQuestCards[id].skipped = !disableAdsForSkip;
        SaveCardsData();
        Singleton<DailyQuestsControl>.Instance.SkipQuest(id);
    }


    private IEnumerator GetQuestReward(int id)
    {
        // Coins start at the card's play button position but keep their own z.
        coinsParticlesGo.transform.position = new Vector3(dailyQuestCards[id].playButton.transform.position.x,
            dailyQuestCards[id].playButton.transform.position.y, coinsParticlesGo.transform.position.z);

        yield return StartCoroutine(MoveRewardParticles());


        // Money is credited only after the animation; if the panel is disabled mid-flight the
        // coroutine stops and nothing is credited or marked.
        gameManager.SetMoney(CurrentDayQuests[id].reward);
        CurrentDayQuests[id].rewarded = true;
        UpdateCards();
        rewardInProgress = false;
        Singleton<DailyQuestsControl>.Instance.SaveQuests(true);
    }


    private IEnumerator GetTotalReward()
    {
        coinsParticlesGo.transform.position =
            new Vector3(getTotalRewardButtonGo.position.x, getTotalRewardButtonGo.position.y,
                coinsParticlesGo.transform.position.z);

        yield return StartCoroutine(MoveRewardParticles());

        gameManager.SetMoney(totalRewardCount);
        gameManager.dailyQuestsSaveData.totalRewardReceived = true;
        UpdateCards();
        totalRewardInProgress = false;
        Singleton<DailyQuestsControl>.Instance.SaveQuests(true);

        // Reports the final reward to analytics after it has been saved.
        Singleton<FirebaseAnalyticsControl>.Instance.GetDailyQuestsFinalReward();
    }


    private IEnumerator MoveRewardParticles()
    {
        coinsParticlesGo.SetActive(true);
        SoundManager.Play("chestBoom");

        // Gives the system a second to emit before the live particles are captured.
        yield return new WaitForSeconds(1f);

        // The buffer is sized by maxParticles, but only the particles alive at capture time are
        // moved.
        var particles = new ParticleSystem.Particle[coinsParticleSystem.main.maxParticles];
        var particlesCount = coinsParticleSystem.GetParticles(particles);
        var startPositions = new Vector3[particlesCount];

        for (int i = 0; i < particlesCount; i++)
        {
            startPositions[i] = particles[i].position;
        }

        var startTime = Time.time;

        while (Time.time - startTime <= coinsMovingCurveLength)
        {
            for (int i = 0; i < particlesCount; i++)
            {
                // Each particle is placed by the curve value at the elapsed time, so the curve's
                // values shape the path from the start position toward the target's local
                // position.
                particles[i].position = Vector3.Lerp(startPositions[i], coinsTarget.localPosition,
                    coinsMovingCurve.Evaluate(Time.time - startTime));
            }

            coinsParticleSystem.SetParticles(particles, particlesCount);

            yield return null;
        }

        for (int i = 0; i < particlesCount; i++)
        {
            // Zero alpha hides the captured particles so they vanish before the object is
            // deactivated.
            particles[i].startColor = new Color32(255, 255, 255, 0);
        }

        coinsParticleSystem.SetParticles(particles, particlesCount);

        coinsParticlesGo.SetActive(false);
    }
}
