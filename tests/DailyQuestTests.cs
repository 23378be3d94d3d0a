using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Scripts.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class DailyQuestTests : IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        AndroidJavaObject.Handlers.Remove("hasVideoAds");
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    static GameManager Manager { get { return GameScene.Get<GameManager>(); } }
    static DailyQuestsControl Quests { get { return Singleton<DailyQuestsControl>.Instance; } }
    static List<int> Ids() { return Quests.CurrentDayQuests.Select(q => q.id).ToList(); }

    static string CardText(int card, string path)
    {
        return PlayerActions.FindObject("Canvas/DailyQuestsPopUp/Cards/Card" + card + "/" + path).GetComponent<Text>().text;
    }

    static bool CardShows(int card, string path)
    {
        return PlayerActions.FindObject("Canvas/DailyQuestsPopUp/Cards/Card" + card + "/" + path).activeSelf;
    }

    /// <summary>An agreed player whose saved day holds these quests (id, progress, completed, rewarded).</summary>
    GameManager StartWith(params CurrentDayQuestSavedData[] quests)
    {
        GameScene.Start(folder);
        PlayerActions.Press("GameManager", "GDPRPlayNow");
        Manager.RestoreSetTutorComplete();
        Manager.dailyQuestsSaveData.currentDayQuests = quests.ToList();
        Manager.SavePlayerData();
        GameScene.Start(folder);
        return Manager;
    }

    static CurrentDayQuestSavedData Quest(int id, int progress = 0, bool completed = false, bool rewarded = false)
    {
        return new CurrentDayQuestSavedData(id, progress, completed, rewarded);
    }

    [Fact]
    public void ANewDayPicksAFullSetUntilSixThatSurvivesAReload()
    {
        GameScene.Start(folder);
        Manager.RestoreSetTutorComplete();
        Manager.SavePlayerData();
        List<int> ids = Ids();
        Assert.Equal(3, ids.Distinct().Count());
        DateTime update = Manager.dailyQuestsSaveData.updateDate;
        Assert.Equal(6, update.Hour);
        Assert.InRange((update - DateTime.Now).TotalHours, 0, 24);

        GameScene.Start(folder);
        Assert.Equal(ids, Ids());
        Assert.Equal(update, (DateTime)Manager.dailyQuestsSaveData.updateDate);
    }

    [Fact]
    public void ProgressCallsCompleteAQuestWhoseRewardPaysOnce()
    {
        GameManager gameManager = StartWith(Quest(0), Quest(13), Quest(30));
        PlayerActions.Press("GuiManager", "ButtonShowDailyQuests");
        Assert.Equal("0/5", CardText(0, "BaseInfo/Progress/Bar/Count"));
        Assert.False(CardShows(0, "BaseInfo/GetButton"));

        for (int i = 0; i < 5; i++) Quests.ComboThrust();
        Assert.True((bool)PlayerActions.Show("DailyQuestNotifyControl.active"));
        Assert.Equal("Stick 5 knives in Meditation", (string)PlayerActions.Show("DailyQuestNotifyControl.notifyText.text"));
        Quests.TargetThrust();
        Assert.False(Quests.CurrentDayQuests[1].completed);

        int coins = gameManager.playerData.coins;
        PlayerActions.Press("DailyQuestUIManager", "ButtonGetQuestReward", "0");
        PlayerActions.Press("DailyQuestUIManager", "ButtonGetQuestReward", "0");
        Engine.Frames(25, 0.1f);
        Assert.Equal(coins + 50, gameManager.playerData.coins);
        Assert.True(CardShows(0, "CompleteInfo"));
        Assert.Equal(2, Array.IndexOf((Sprite[])PlayerActions.Show("DailyQuestButtonNotifyControl.notifyImages"),
            (Sprite)PlayerActions.Show("DailyQuestButtonNotifyControl.notifyImage.sprite")) + 1);

        GameScene.Start(folder);
        Assert.True(Quests.CurrentDayQuests[0].rewarded);
        PlayerActions.Press("GuiManager", "ButtonShowDailyQuests");
        PlayerActions.Press("DailyQuestUIManager", "ButtonGetQuestReward", "0");
        Engine.Frames(25, 0.1f);
        Assert.Equal(coins + 50, Manager.playerData.coins);
    }

    [Fact]
    public void TheTotalRewardPaysOnceAllQuestsAreRewarded()
    {
        GameManager gameManager = StartWith(Quest(0, 5, true), Quest(13, 5, true), Quest(30, 5, true));
        PlayerActions.Press("GuiManager", "ButtonShowDailyQuests");
        int coins = gameManager.playerData.coins;
        for (int i = 0; i < 3; i++)
        {
            Assert.False(GameScene.Shown("DailyQuestUIManager.congratsGroup"));
            PlayerActions.Press("DailyQuestUIManager", "ButtonGetQuestReward", i.ToString());
            Engine.Frames(25, 0.1f);
        }
        Assert.Equal(coins + 150, gameManager.playerData.coins);
        Assert.True(GameScene.Shown("DailyQuestUIManager.congratsGroup"));
        Assert.False(GameScene.Shown("DailyQuestUIManager.cardsGroup"));

        PlayerActions.Press("DailyQuestUIManager", "ButtonGetTotalReward");
        PlayerActions.Press("DailyQuestUIManager", "ButtonGetTotalReward");
        Engine.Frames(25, 0.1f);
        Assert.Equal(coins + 300, gameManager.playerData.coins);
        Assert.False(GameScene.Shown("DailyQuestUIManager.congratsGroup"));

        GameScene.Start(folder);
        Assert.True(Manager.dailyQuestsSaveData.totalRewardReceived);
        PlayerActions.Press("GuiManager", "ButtonShowDailyQuests");
        PlayerActions.Press("DailyQuestUIManager", "ButtonGetTotalReward");
        Engine.Frames(25, 0.1f);
        Assert.Equal(coins + 300, Manager.playerData.coins);
    }

    [Fact]
    public void ASkipAfterAVideoSwapsTheQuestForANewOne()
    {
        AndroidJavaObject.Handlers["hasVideoAds"] = a => AdNetwork.RewardedVideoLoaded;
        StartWith(Quest(0, 2), Quest(13), Quest(30));
        PlayerActions.Press("GuiManager", "ButtonShowDailyQuests");
        Assert.True(CardShows(0, "BaseInfo/AdsButton"));

        PlayerActions.Press("DailyQuestUIManager", "ButtonSkipByAdsQuest", "0");
        Engine.Frames(5);
        List<int> ids = Ids();
        Assert.DoesNotContain(0, ids);
        Assert.Equal(new[] { 13, 30 }, ids.Skip(1));
        Assert.Equal(3, ids.Distinct().Count());
        Assert.False(CardShows(0, "BaseInfo/AdsButton"));
        Assert.True(CardShows(1, "BaseInfo/AdsButton"));
    }

    [Fact]
    public void PlayOnAShopQuestOpensTheShopAndClosesThePanel()
    {
        StartWith(Quest(13), Quest(30), Quest(31));
        PlayerActions.Press("GuiManager", "ButtonShowDailyQuests");
        PlayerActions.Press("DailyQuestUIManager", "ButtonSetQuestMode", "1");
        GameScene.Get<DailyQuestUIManager>().ButtonPlayQuestMode(new PointerEventData(EventSystem.current));
        Engine.Frames(10, 0.1f);
        Assert.Equal(GuiState.Weapons, GameScene.Get<GuiManager>().GetCurrentGuiState());
        Assert.False(GameScene.Shown("GuiManager.dailyQuestsPopUp"));
    }

    [Fact]
    public void PastSixTheSetRenewsAtStartAndWhenTheTimerRunsOut()
    {
        GameManager gameManager = StartWith(Quest(0, 5, true, true), Quest(13, 5, true, true), Quest(30, 5, true, true));
        gameManager.dailyQuestsSaveData.totalRewardReceived = true;
        gameManager.dailyQuestsSaveData.updateDate = DateTime.Now.AddDays(-1);
        gameManager.SavePlayerData();

        GameScene.Start(folder);
        gameManager = Manager;
        Assert.InRange(((DateTime)gameManager.dailyQuestsSaveData.updateDate - DateTime.Now).TotalHours, 0, 24);
        Assert.False(gameManager.dailyQuestsSaveData.totalRewardReceived);
        Assert.Equal(3, Quests.CurrentDayQuests.Count(q => q.progress == 0 && !q.completed && !q.rewarded));

        PlayerActions.Press("GuiManager", "ButtonShowDailyQuests");
        Quests.CurrentDayQuests[0].progress = 1;
        gameManager.dailyQuestsSaveData.updateDate = DateTime.Now.AddDays(-1);
        Engine.Frames(25, 0.1f);
        Assert.InRange(((DateTime)gameManager.dailyQuestsSaveData.updateDate - DateTime.Now).TotalHours, 0, 24);
        Assert.Equal(3, Quests.CurrentDayQuests.Count(q => q.progress == 0));
    }
}
