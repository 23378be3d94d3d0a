/*
 * Checks the daily quests: the daily draw of three distinct quests, progress from play, per-quest
 * and total rewards, video skips and renewal at the six o'clock reset. StartWith seeds a saved
 * day. Tests then read live state from the DailyQuestsControl singleton and from the GameManager's
 * dailyQuestsSaveData, and read card texts by their hierarchy paths. Renewal is forced by setting
 * updateDate a day back and running frames, so the game's own timer notices. Video availability
 * comes from a "hasVideoAds" handler, which Dispose removes so it cannot reach other tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Scripts.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DailyQuestTests : IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        // Handlers is static, so a handler left in place would change ad availability for every
        // later test.
        AndroidJavaObject.Handlers.Remove("hasVideoAds");
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>
    /// The manager is fetched on every access because GameScene.Start replaces the scene's objects.
    /// </summary>
    static GameManager Manager { get { return GameScene.Get<GameManager>(); } }
    static DailyQuestsControl Quests { get { return Singleton<DailyQuestsControl>.Instance; } }
    /// <summary>
    /// Ids come back in card order, so index i matches the card named Card + i.
    /// </summary>
    static List<int> Ids() { return Quests.CurrentDayQuests.Select(q => q.id).ToList(); }

    static string CardText(int card, string path)
    {
        // For example, card 0 with "BaseInfo/GetButton" resolves to
        // "Canvas/DailyQuestsPopUp/Cards/Card0/BaseInfo/GetButton".
        return PlayerActions.FindObject("Canvas/DailyQuestsPopUp/Cards/Card" + card + "/" + path).GetComponent<Text>().text;
    }

    static bool CardShows(int card, string path)
    {
        return PlayerActions.FindObject("Canvas/DailyQuestsPopUp/Cards/Card" + card + "/" + path).activeSelf;
    }

    /// <summary>A returning player (today's daily prize already taken) whose saved day holds these quests (id, progress,
    /// completed, rewarded); the save is the game's own on going to the background.</summary>
    GameManager StartWith(params CurrentDayQuestSavedData[] quests)
    {
        GameScene.Play(folder);
        // The seeded quests replace the drawn ones before the save, so the following Start loads
        // exactly these.
        Manager.dailyQuestsSaveData.currentDayQuests = quests.ToList();
        // Marking the daily prize as taken now keeps the prize panel from opening at start and
        // covering the quest button.
        Manager.playerDataU4.dailyPrizeLastDay = DateTime.UtcNow;
        PlayerActions.Background(true);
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
        GameScene.Play(folder);
        PlayerActions.Background(true);
        List<int> ids = Ids();
        // A new player gets three quests, all with different ids.
        Assert.Equal(3, ids.Distinct().Count());
        DateTime update = Manager.dailyQuestsSaveData.updateDate;
        // The next renewal is set to six o'clock local time, somewhere within the next 24 hours.
        Assert.Equal(6, update.Hour);
        Assert.InRange((update - DateTime.Now).TotalHours, 0, 24);

        GameScene.Start(folder);
        // After a reload the same ids and the same update time come back, so the set is not drawn
        // again.
        Assert.Equal(ids, Ids());
        Assert.Equal(update, (DateTime)Manager.dailyQuestsSaveData.updateDate);
    }

    [Fact]
    public void ProgressCallsCompleteAQuestWhoseRewardPaysOnce()
    {
        GameManager gameManager = StartWith(Quest(0), Quest(13), Quest(30));
        Assert.True(PlayerActions.Press("DailyQuestsButton"));
        // Quest 0 needs five, so it starts at "0/5", with no get button until it is complete.
        Assert.Equal("0/5", CardText(0, "BaseInfo/Progress/Bar/Count"));
        Assert.False(CardShows(0, "BaseInfo/GetButton"));
        Assert.True(PlayerActions.Press("DailyQuestsPopUp/ButtonClose"));
        GameScene.Wait(1f);

        // Five sticks in Meditation make the quest's progress; four fall short of it.
        Assert.True(PlayerActions.Press("ButtonPlay"));
        Engine.Frames(3);
        string knife = gameManager.GetCurrentWeapons().name;
        for (int i = 0; i < 4; i++) Stick(knife);
        Assert.False(Quests.CurrentDayQuests[0].completed);
        // The in-game notification only appears when a quest completes, not on each step.
        Assert.False((bool)PlayerActions.Show("DailyQuestNotifyControl.active"));
        Stick(knife);
        Assert.True((bool)PlayerActions.Show("DailyQuestNotifyControl.active"));
        Assert.Equal("Stick 5 knives in Meditation", (string)PlayerActions.Show("DailyQuestNotifyControl.notifyText.text"));
        Assert.False(Quests.CurrentDayQuests[1].completed);

        Assert.True(PlayerActions.Press("ButtonHome"));
        Engine.Frames(3);
        int coins = gameManager.playerData.coins;
        Assert.True(PlayerActions.Press("DailyQuestsButton"));
        Assert.True(PlayerActions.Press("Card0/BaseInfo/GetButton"));
        // A second press on the same get button must not pay again; the total below stays at 50.
        PlayerActions.Press("Card0/BaseInfo/GetButton");
        Engine.Frames(25, 0.1f);
        Assert.Equal(coins + 50, gameManager.playerData.coins);
        Assert.True(CardShows(0, "CompleteInfo"));
        // The badge is identified by its sprite's position in notifyImages: a sprite at index 1
        // gives 2.
        Assert.Equal(2, Array.IndexOf((Sprite[])PlayerActions.Show("DailyQuestButtonNotifyControl.notifyImages"),
            (Sprite)PlayerActions.Show("DailyQuestButtonNotifyControl.notifyImage.sprite")) + 1);

        GameScene.Start(folder);
        // The rewarded flag is saved, so after a reload another press on the card pays nothing.
        Assert.True(Quests.CurrentDayQuests[0].rewarded);
        Assert.True(PlayerActions.Press("DailyQuestsButton"));
        PlayerActions.Press("Card0/BaseInfo/GetButton");
        Engine.Frames(25, 0.1f);
        Assert.Equal(coins + 50, Manager.playerData.coins);
    }

    /// <summary>A throw that sticks in the Meditation stump.</summary>
    static void Stick(string knife)
    {
        // A swipe throws the knife; the height trigger and then the blade meet the stump, and one
        // frame lets the game count the stick.
        GameScene.Swipe();
        PlayerActions.Collide(knife + "/HeightTrigger", "Stump");
        PlayerActions.Collide(knife + "/Blade", "Stump");
        Engine.Frame();
    }

    [Fact]
    public void TheTotalRewardPaysOnceAllQuestsAreRewarded()
    {
        // All three quests are complete but unpaid, at 50 coins each, so 150 is due from the
        // cards.
        GameManager gameManager = StartWith(Quest(0, 5, true), Quest(13, 5, true), Quest(30, 5, true));
        PlayerActions.Press("DailyQuestsButton");
        int coins = gameManager.playerData.coins;
        for (int i = 0; i < 3; i++)
        {
            // The total-reward button cannot be pressed while any quest is still unpaid.
            Assert.False(PlayerActions.Press("Congrats/TotalRewardButton"));
            PlayerActions.Press("Card" + i + "/BaseInfo/GetButton");
            Engine.Frames(25, 0.1f);
        }
        Assert.Equal(coins + 150, gameManager.playerData.coins);
        Assert.True(GameScene.Shown("DailyQuestUIManager.congratsGroup"));
        Assert.False(GameScene.Shown("DailyQuestUIManager.cardsGroup"));

        PlayerActions.Press("Congrats/TotalRewardButton");
        // A double press on the total reward pays a single extra 150, giving 300 in all.
        PlayerActions.Press("Congrats/TotalRewardButton");
        Engine.Frames(25, 0.1f);
        Assert.Equal(coins + 300, gameManager.playerData.coins);
        Assert.False(GameScene.Shown("DailyQuestUIManager.congratsGroup"));

        GameScene.Start(folder);
        Assert.True(Manager.dailyQuestsSaveData.totalRewardReceived);
        PlayerActions.Press("DailyQuestsButton");
        PlayerActions.Press("Congrats/TotalRewardButton");
        Engine.Frames(25, 0.1f);
        Assert.Equal(coins + 300, Manager.playerData.coins);
    }

    [Fact]
    public void ASkipAfterAVideoSwapsTheQuestForANewOne()
    {
        // The handler reports a video as available exactly when the ad network has one loaded.
        AndroidJavaObject.Handlers["hasVideoAds"] = a => AdNetwork.RewardedVideoLoaded;
        StartWith(Quest(0, 2), Quest(13), Quest(30));
        PlayerActions.Press("DailyQuestsButton");
        Assert.True(CardShows(0, "BaseInfo/AdsButton"));

        PlayerActions.Press("Card0/BaseInfo/AdsButton");
        Engine.Frames(5);
        List<int> ids = Ids();
        Assert.DoesNotContain(0, ids);
        // The skip replaces only slot 0; quests 13 and 30 keep their places and order.
        Assert.Equal(new[] { 13, 30 }, ids.Skip(1));
        Assert.Equal(3, ids.Distinct().Count());
        // The new quest in slot 0 shows no ads button, while slot 1 still offers one.
        Assert.False(CardShows(0, "BaseInfo/AdsButton"));
        Assert.True(CardShows(1, "BaseInfo/AdsButton"));
    }

    [Fact]
    public void ASkippedQuestDrawnAgainOnALaterDayStartsFromNothing()
    {
        AndroidJavaObject.Handlers["hasVideoAds"] = a => AdNetwork.RewardedVideoLoaded;
        GameManager gameManager = StartWith(Quest(0, 4), Quest(13), Quest(30));
        PlayerActions.Press("DailyQuestsButton");
        PlayerActions.Press("Card0/BaseInfo/AdsButton");
        Engine.Frames(5);
        // Each pass expires the timer and runs frames until quest 0 is drawn again; the 200-day
        // cap keeps an unlucky draw from looping forever.
        for (int day = 0; day < 200 && !Ids().Contains(0); day++)
        {
            gameManager.dailyQuestsSaveData.updateDate = DateTime.Now.AddDays(-1);
            Engine.Frames(25, 0.1f);
        }
        // The four steps made before the skip are not restored: the card reads "0/5".
        Assert.Equal("0/5", CardText(Ids().IndexOf(0), "BaseInfo/Progress/Bar/Count"));
    }

    [Fact]
    public void PlayOnAShopQuestOpensTheShopAndClosesThePanel()
    {
        // Card1 holds quest 30, whose play button leads to the knife shop.
        StartWith(Quest(13), Quest(30), Quest(31));
        Assert.True(PlayerActions.Press("DailyQuestsButton"));
        Assert.True(PlayerActions.Press("Card1/BaseInfo/PlayButton"));
        Engine.Frames(10, 0.1f);
        Assert.Equal(GuiState.Weapons, GameScene.Get<GuiManager>().GetCurrentGuiState());
        Assert.False(GameScene.Shown("GuiManager.dailyQuestsPopUp"));
    }

    [Fact]
    public void PastSixTheSetRenewsAtStartAndWhenTheTimerRunsOut()
    {
        // A finished day, fully paid and with the total reward taken, is saved with its update
        // time already past.
        GameManager gameManager = StartWith(Quest(0, 5, true, true), Quest(13, 5, true, true), Quest(30, 5, true, true));
        gameManager.dailyQuestsSaveData.totalRewardReceived = true;
        gameManager.dailyQuestsSaveData.updateDate = DateTime.Now.AddDays(-1);
        PlayerActions.Background(true);

        GameScene.Start(folder);
        gameManager = Manager;
        // Start renews the set: a new update time within 24 hours, the total flag cleared and
        // three quests with no progress.
        Assert.InRange(((DateTime)gameManager.dailyQuestsSaveData.updateDate - DateTime.Now).TotalHours, 0, 24);
        Assert.False(gameManager.dailyQuestsSaveData.totalRewardReceived);
        Assert.Equal(3, Quests.CurrentDayQuests.Count(q => q.progress == 0 && !q.completed && !q.rewarded));

        PlayerActions.Press("DailyQuestsButton");
        // Progress is made while the game runs and the timer is then expired, to show renewal also
        // happens during play and not only at start.
        Quests.CurrentDayQuests[0].progress = 1;
        gameManager.dailyQuestsSaveData.updateDate = DateTime.Now.AddDays(-1);
        Engine.Frames(25, 0.1f);
        Assert.InRange(((DateTime)gameManager.dailyQuestsSaveData.updateDate - DateTime.Now).TotalHours, 0, 24);
        Assert.Equal(3, Quests.CurrentDayQuests.Count(q => q.progress == 0));
    }
}
