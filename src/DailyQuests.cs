/*
 * Runs the daily quest cycle. Awake loads the quest pool asset from Resources, and SetQuests then
 * either draws DailyQuestsCount new quests and sets the next 06:00 refresh, or restores saved
 * progress from gameManager.dailyQuestsSaveData. Gameplay calls the per-event methods, which
 * advance a quest only when its id is among today's ids. FinishQuests then marks the quest
 * completed, copies the selection into the save data and shows a notice. The chosen DailyQuest
 * objects are the pool asset's own instances, so their runtime fields are state shared between the
 * pool and today's list, and SkipQuest swaps one slot for an unused quest.
 */
using System;
using System.Collections.Generic;
using Scripts.Utilities;
using UnityEngine;

/// <summary>
/// Asset holding the quest pool and how many quests are picked per day.
/// </summary>
[CreateAssetMenu(fileName = "DailyQuestsData",menuName = "DailyQuestsData")]
public class DailyQuestsData : ScriptableObject
{
    /// <summary>
    /// Quest pool, read by position through the indexer; quests are matched by their id field
    /// elsewhere in this file, so a quest's position and id need not agree.
    /// </summary>
    [SerializeField] private DailyQuest[] list;
    /// <summary>
    /// Number of distinct quests SelectDailyQuests must collect; it has to be at most the number of
    /// distinct entries in list.
    /// </summary>
    [SerializeField] private int dailyQuestsCount;

    public int DailyQuestsCount
    {
        get { return dailyQuestsCount; }
    }

    /// <summary>
    /// Passes the index straight to the array, so an index outside 0..Length-1 throws
    /// IndexOutOfRangeException; the setter swaps the entry inside the loaded asset.
    /// </summary>
    public DailyQuest this[int index]
    {
        get { return list[index]; }
        set { list[index] = value; }
    }

    public int Length
    {
        get { return list.Length; }
    }
}


[Serializable]
public class DailyQuest
{
    public string name;
    public int id;
    public string description;
    public int reward;
    /// <summary>
    /// Target for progress: reaching or passing it completes the quest, e.g. count 3 completes on
    /// the third one-step event.
    /// </summary>
    public int count;
    public Sprite image;
    public GameMode mode;

    /// <summary>
    /// Runtime state is not serialized into the asset; it is persisted through
    /// CurrentDayQuestSavedData.
    /// </summary>
    [NonSerialized] public int progress;
    /// <summary>
    /// Set to true only by FinishQuests; cleared by resets and by SkipQuest.
    /// </summary>
    [NonSerialized] public bool completed;
    /// <summary>
    /// Restored from saves and cleared on resets, but never set to true in this class.
    /// </summary>
    [NonSerialized] public bool rewarded;
}

[Serializable]
public class CurrentDayQuestSavedData
{
    /// <summary>
    /// Holds DailyQuest.id, not a position in the pool; LoadQuests matches on it.
    /// </summary>
    public int id;
    public int progress;
    public bool completed;
    public bool rewarded;


    public CurrentDayQuestSavedData(int id, int progress, bool completed, bool rewarded)
    {
        this.id = id;
        this.progress = progress;
        this.completed = completed;
        this.rewarded = rewarded;
    }
}

/// <summary>
/// Owns the day's quest selection and progress; quest methods below are called by gameplay with
/// fixed ids that must match the ids in DailyQuestsData.
/// </summary>
public class DailyQuestsControl : Singleton<DailyQuestsControl>
{
    [SerializeField] private DailyQuestNotifyControl dailyQuestNotifyControl;
    [SerializeField] private DailyQuestUIManager dailyQuestUIManager;

    /// <summary>
    /// Today's quests in slot order; the entries are the pool's own objects, so writing their
    /// progress changes the pool too.
    /// </summary>
    private List<DailyQuest> currentDayQuests;
    /// <summary>
    /// Mirror of the ids in currentDayQuests; CheckQuest reads only this list, so it must be
    /// rebuilt after every change to the selection.
    /// </summary>
    private List<int> currentDailyQuestsIds;

    private DailyQuestsData dailyQuestsData;
    private GameManager gameManager;

    public List<DailyQuest> CurrentDayQuests => currentDayQuests;


    /// <summary>
    /// SetQuests and every quest method rely on the lists and pool prepared here, so they must not
    /// run before Awake.
    /// </summary>
    private void Awake()
    {
        gameManager = ServiceProvider.GameManager;
        currentDayQuests = new List<DailyQuest>();
        currentDailyQuestsIds = new List<int>();
        Init();
    }


    private void Init()
    {
        // A missing asset gives null, and the first pool access then throws
        // NullReferenceException.
        dailyQuestsData = (DailyQuestsData) Resources.Load("DailyQuests/DailyQuestsData");
    }


    /// <summary>
    /// Picks new quests once updateDate has passed, otherwise restores saved progress. The next
    /// refresh is 06:00 local time: before 6 it is today 06:00, else tomorrow 06:00, e.g. 23:00 on
    /// the 4th gives 06:00 on the 5th.
    /// </summary>
    public void SetQuests()
    {
        // Local clock time is used both for the comparison and for building the next refresh date.
        DateTime date = DateTime.Now;
        TimeSpan timeSpan = gameManager.dailyQuestsSaveData.updateDate - date;
        // Zero or negative means the refresh moment has passed, which also covers the
        // DateTime.MinValue set by SetNewQuests.
        if (timeSpan.TotalSeconds <= 0)
        {
            SelectDailyQuests();

            // E.g. 02:30 on the 4th gives 06:00 on the 4th.
            if (date.Hour < 6 && date.Hour >= 0)
            {
                gameManager.dailyQuestsSaveData.updateDate = new DateTime(date.Year, date.Month, date.Day, 6, 0, 0);
            }
            else
            {
                // AddDays carries over month and year ends, e.g. 31 December gives 1 January,
                // before the time is pinned to 06:00.
                var tomorrow = date.AddDays(1f);

                gameManager.dailyQuestsSaveData.updateDate = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 6, 0, 0);
            }

            // Without saveNow this only fills the save-data object; the file is written when
            // gameManager.SavePlayerData is next called.
            SaveQuests();
        }
        else
        {
            LoadQuests();
        }
    }


    /// <summary>
    /// Saved ids missing from the pool are dropped; the entries are the shared pool objects, so
    /// their runtime fields are overwritten.
    /// </summary>
    private void LoadQuests()
    {
        // Cleared first so that calling LoadQuests again does not add duplicates.
        currentDayQuests.Clear();
        foreach (var currentDayQuestSavedData in gameManager.dailyQuestsSaveData.currentDayQuests)
        {
            // The first pool entry whose id matches is used, and the saved order becomes the slot
            // order.
            for (int i = 0; i < dailyQuestsData.Length; i++)
            {
                var dailyQuest = dailyQuestsData[i];
                if (currentDayQuestSavedData.id == dailyQuest.id)
                {
                    dailyQuest.progress = currentDayQuestSavedData.progress;
                    dailyQuest.rewarded = currentDayQuestSavedData.rewarded;
                    dailyQuest.completed = currentDayQuestSavedData.completed;
                    currentDayQuests.Add(dailyQuest);
                    break;
                }
            }
        }

        UpdateCurrentDailyQuestsIds();
    }


    /// <summary>
    /// Rebuilds the saved list from currentDayQuests in slot order, so the saved entries always
    /// match the current selection; saveNow also asks GameManager to write player data at once.
    /// </summary>
    public void SaveQuests(bool saveNow = false)
    {
        gameManager.dailyQuestsSaveData.currentDayQuests.Clear();
        foreach (var dailyQuest in currentDayQuests)
        {
            var savedQuest = new CurrentDayQuestSavedData(dailyQuest.id, dailyQuest.progress, dailyQuest.completed,
                dailyQuest.rewarded);
            gameManager.dailyQuestsSaveData.currentDayQuests.Add(savedQuest);
        }

        if (saveNow)
            gameManager.SavePlayerData();
    }


    /// <summary>
    /// Draws random distinct quests until DailyQuestsCount is reached; loops forever if the pool
    /// has fewer distinct quests than that.
    /// </summary>
    private void SelectDailyQuests()
    {
        // Clears progress on the previous day's objects too, because pool objects are reused
        // across days.
        ResetCurrentDailyQuests();
        do
        {
            // The int overload excludes the upper bound, so r runs 0..Length-1; an empty pool
            // gives r = 0 and the indexer throws.
            int r = UnityEngine.Random.Range(0, dailyQuestsData.Length);
            DailyQuest targetQuest = dailyQuestsData[r];

            // DailyQuest does not override Equals, so Contains compares references, and two pool
            // entries sharing an id count as different quests.
            if (!currentDayQuests.Contains(targetQuest))
            {
                currentDayQuests.Add(targetQuest);
            }
        } while (currentDayQuests.Count < dailyQuestsData.DailyQuestsCount);

        // Skipped-card data is reset only on a fresh draw, not when saved quests are restored.
        dailyQuestUIManager.ResetCardsSkippedData();
        UpdateCurrentDailyQuestsIds();
    }


    /// <summary>
    /// Replaces the quest at a slot with a random one not already chosen; the old quest's progress
    /// fields are cleared so a later draw starts it fresh, and the loop never ends if no unused
    /// quest exists.
    /// </summary>
    public void SkipQuest(int id)
    {
        // id is used as a slot index into currentDayQuests, not as a quest id; a slot outside the
        // list throws ArgumentOutOfRangeException.
        DailyQuest randomQuest = currentDayQuests[id];
        randomQuest.progress = 0;
        randomQuest.completed = false;
        randomQuest.rewarded = false;
        do
        {
            int r = UnityEngine.Random.Range(0, dailyQuestsData.Length);
            randomQuest = dailyQuestsData[r];
        } while (currentDayQuests.Contains(randomQuest));

        // Nothing is saved here, so the swap reaches the save data only through a later
        // SaveQuests.
        currentDayQuests[id] = randomQuest;

        UpdateCurrentDailyQuestsIds();
    }


    /// <summary>
    /// Keeps the id list and the UI cards in step with currentDayQuests; every method that changes
    /// the selection ends by calling this.
    /// </summary>
    private void UpdateCurrentDailyQuestsIds()
    {
        currentDailyQuestsIds.Clear();
        foreach (var dailyQuest in currentDayQuests)
        {
            currentDailyQuestsIds.Add(dailyQuest.id);
        }

        dailyQuestUIManager.UpdateCards();
    }


    /// <summary>
    /// Events for quests not chosen today fail here and change nothing.
    /// </summary>
    private bool CheckQuest(int id)
    {
        return currentDailyQuestsIds.Contains(id);
    }


    private void IncreaseQuest(int id)
    {
        // The loop does not stop at a match, so every entry carrying the id advances; e.g. with
        // count 3, the quest completes on the third call.
        foreach (DailyQuest dailyQuest in currentDayQuests)
        {
            if (dailyQuest.id == id)
            {
                dailyQuest.progress += 1;

                // FinishQuests returns early for completed quests, so further progress does not
                // notify again.
                if (dailyQuest.progress >= dailyQuest.count)
                    FinishQuests(dailyQuest);
            }
        }
    }


    private void FinishQuests(DailyQuest item)
    {
        Debug.LogError("ABCD");

        // Limits completion, save and notification to once per quest until a reset clears the
        // flag.
        if (item.completed)
            return;

        item.completed = true;

        SaveQuests();
        // The notice is shown only while playerData.swipeTutor is false, and it uses the localized
        // description as a format string with count as {0}; the completion stands either way.
        if (!gameManager.playerData.swipeTutor)
            dailyQuestNotifyControl.ShowDailyQuestNotify(
                string.Format(Singleton<LocalizationManager>.Instance.GetTextByKey(item.description), item.count));
    }


    private void ResetCurrentDailyQuests()
    {
        foreach (var item in currentDayQuests)
        {
            item.progress = 0;
            item.completed = false;
            item.rewarded = false;
        }

        currentDayQuests.Clear();
        // Each fresh selection also clears the saved totalRewardReceived flag.
        gameManager.dailyQuestsSaveData.totalRewardReceived = false;
    }

    /*
    Quests methods
    */

    #region ComboMode

    public void ComboThrust()
    {
        // Each one-step event tests today's ids first, so the walk over currentDayQuests runs only
        // when the quest is selected.
        int questId = 0;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void ComboGoldenRush()
    {
        int questId = 1;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void ComboTnt()
    {
        int questId = 2;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void ComboRecord()
    {
        int questId = 3;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }

    #endregion

    #region ArcadeMode

    /// <summary>
    /// Adds a distance amount rather than one step.
    /// </summary>
    public void ArcadePlatform(int range)
    {
        int questId = 4;
        if (CheckQuest(questId))
        {
            foreach (DailyQuest dailyQuest in currentDayQuests)
            {
                if (dailyQuest.id == questId)
                {
                    // range is added as given, e.g. progress 40 plus range 15 with count 50 gives
                    // 55 and completes the quest.
                    dailyQuest.progress += range;

                    // Progress keeps rising after completion here, but FinishQuests ignores the
                    // repeat calls.
                    if (dailyQuest.progress >= dailyQuest.count)
                        FinishQuests(dailyQuest);
                }
            }
        }
    }


    public void ArcadeGoldenBag()
    {
        int questId = 5;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void ArcadeCoins()
    {
        int questId = 6;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void ArcadeThrustTV()
    {
        int questId = 7;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }

    #endregion

    #region ClimbMode

    /// <summary>
    /// Tracks the latest height, not the best, and stops updating once completed.
    /// </summary>
    public void ClimbUp(int newHeight)
    {
        int questId = 8;

        if (CheckQuest(questId))
        {
            foreach (DailyQuest dailyQuest in currentDayQuests)
            {
                if (dailyQuest.id == questId)
                {
                    if (dailyQuest.completed)
                        return;
                    // E.g. with count 100, heights 60 then 40 leave progress at 40, and 120
                    // completes it; later calls then return at the check above.
                    dailyQuest.progress = newHeight;
                    if (dailyQuest.progress >= dailyQuest.count)
                    {
                        FinishQuests(dailyQuest);
                    }
                }
            }
        }
    }


    public void ClimbCoins()
    {
        int questId = 9;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void ClimbDrone()
    {
        int questId = 10;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void ClimbBox()
    {
        int questId = 11;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void ClimbRecord()
    {
        int questId = 12;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }

    #endregion

    #region TargtetMode

    public void TargetThrust()
    {
        int questId = 13;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void TargetIdealThrust()
    {
        int questId = 14;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void TargetBox()
    {
        int questId = 15;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void TargetRecord()
    {
        int questId = 16;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }

    #endregion

    #region RaceMode

    public void RaceCoins()
    {
        int questId = 17;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void RaceRecord()
    {
        int questId = 18;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void RaceLives()
    {
        int questId = 19;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void RaceSave()
    {
        int questId = 20;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void RaceMario()
    {
        int questId = 21;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }

    #endregion

    #region FightMode

    public void FightPlatform()
    {
        int questId = 22;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void FightWin()
    {
        int questId = 23;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void FightCoins()
    {
        int questId = 24;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }

    #endregion

    #region BoomMode

    public void BoomGun()
    {
        int questId = 25;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void BoomRocket()
    {
        int questId = 26;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void BoomAmmo()
    {
        int questId = 27;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void BoomTnt()
    {
        int questId = 28;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void BoomBoard()
    {
        int questId = 29;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }

    #endregion


    public void ShopBuy()
    {
        // Ids 30 and 31 belong to no mode region but take the same one-step path.
        int questId = 30;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }


    public void AchievementGet()
    {
        int questId = 31;
        if (CheckQuest(questId))
            IncreaseQuest(questId);
    }

    /// <summary>
    /// Editor helper: forces the refresh date into the past to reroll today's quests.
    /// </summary>
    [ContextMenu("SelectDailyQuests")]
    private void SetNewQuests()
    {
        // MinValue makes updateDate minus now negative, so SetQuests takes the reroll branch.
        gameManager.dailyQuestsSaveData.updateDate = DateTime.MinValue;
        SetQuests();
    }


    public void DisableSkipAds()
    {
        // Only raises the UI manager's flag; nothing in this class clears it.
        dailyQuestUIManager.disableAdsForSkip = true;
    }
}
