/*
 * Checks the achievement flow by playing the scene. When a visit counter crosses its threshold, an
 * achievement moves from Closed to Open and a toast appears. The badges window's pop-up pays each
 * coin reward once. Further rewards follow one another through the pop-up's closing clip, and a
 * knife reward selects the knife and opens the weapons window. A closed achievement only shows its
 * progress. Each test uses its own save folder, which Dispose deletes, and restarts the scene on
 * that folder to prove that states and coins were saved.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class AchievementTests : System.IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a save folder of its own and
    /// no two tests share a save.
    /// </summary>
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        // The delete is recursive so that the files the game wrote inside go too. The Exists check
        // keeps Dispose from throwing when there is no folder.
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    [Fact]
    public void TheTwentiethVisitOpensTheAchievementWhoseRewardIsPaidOnceAndKept()
    {
        GameManager gameManager = GameScene.StartPlayed(folder);
        // With 19 visits, nine one-second frames leave achievement 17 Closed. Two more frames
        // bring the count to 20 and open it, so the game itself raises the count between those
        // frames.
        gameManager.playerData.gameVisit = 19;
        Engine.Frames(9, 1f);
        Assert.Equal(AchivmentState.Closed, gameManager.playerData.achivmentStates[17]);
        Engine.Frames(2, 1f);
        Assert.Equal(20, gameManager.playerData.gameVisit);
        Assert.Equal(AchivmentState.Open, gameManager.playerData.achivmentStates[17]);
        Assert.Equal("Come back to the game 20 times", PlayerActions.Show("TextNotificationManager.m_text.text"));

        // The balance is read before the take, so the reward is checked as a difference rather
        // than as a fixed balance.
        int coins = gameManager.playerData.coins;
        PlayerActions.Press("ButtonBadges");
        Assert.True((bool)PlayerActions.Show("AchivmentsManager.popUp.gameObject.activeSelf"));
        Assert.Equal("150", PlayerActions.Show("AchivmentsManager.rewardText.text"));
        PlayerActions.Press("PopUp/Take");
        Assert.Equal(coins + 150, gameManager.playerData.coins);
        // After one take the Take button is no longer interactable, so a second press cannot pay
        // again.
        Assert.False((bool)PlayerActions.Show("AchivmentsManager.rewardButton.interactable"));
        ClosingClip();
        Assert.False((bool)PlayerActions.Show("AchivmentsManager.popUp.gameObject.activeSelf"));

        // Shown again: nothing left to take.
        PlayerActions.Press("Achivments/ButtonClose");
        // Reopening the badges window reaches the Achivments state, yet no pop-up shows, because
        // the only opened achievement has already been paid.
        PlayerActions.Press("ButtonBadges");
        Assert.Equal(GuiState.Achivments, GameScene.Get<GuiManager>().GetCurrentGuiState());
        Assert.False((bool)PlayerActions.Show("AchivmentsManager.popUp.gameObject.activeSelf"));
        Assert.Equal(coins + 150, gameManager.playerData.coins);

        // Restarting on the same folder reloads from disk. The Rewarded state and the unchanged
        // balance show that the take was saved and is not paid again on load.
        GameScene.Start(folder);
        gameManager = GameScene.Get<GameManager>();
        Assert.Equal(AchivmentState.Rewarded, gameManager.playerData.achivmentStates[17]);
        Assert.Equal(coins + 150, gameManager.playerData.coins);
    }

    [Fact]
    public void AKnifeRewardOpensTheKnifeAndTheShop()
    {
        GameManager gameManager = GameScene.StartPlayed(folder);
        // Achievement 42 is marked rewarded and the all-time total is set to 99999. The app then
        // goes to the background and the scene restarts on the folder, so the game starts from
        // these values.
        gameManager.playerData.achivmentStates[42] = AchivmentState.Rewarded;
        gameManager.playerDataU2.allEarnedCoins = 99999;
        PlayerActions.Background(true);
        GameScene.Start(folder);
        gameManager = GameScene.Get<GameManager>();

        // A stick in Meditation earns the last coins once its series is counted.
        PlayerActions.Press("ButtonPlay");
        // The knife's object name builds the paths of its trigger children for the collisions
        // below.
        string knife = gameManager.GetCurrentWeapons().name;
        GameScene.Swipe();
        // Order matters here: the height trigger meets the stump, then the turn trigger meets the
        // turn zone, then the blade meets the stump. Together they make one completed throw that
        // sticks.
        GameScene.Collide(knife + "/HeightTrigger", "Stump");
        GameScene.Collide(knife + "/TurnTrigger", "TurnZone");
        GameScene.Collide(knife + "/Blade", "Stump");
        // Steps quarter-second frames until the all-time total moves off 99999, for at most 40
        // frames (10 seconds), because the coins are added only once the series is counted.
        for (int i = 0; i < 40 && gameManager.playerDataU2.allEarnedCoins == 99999; i++) Engine.Frame(0.25f);
        Assert.Equal(AchivmentState.Open, gameManager.playerData.achivmentStates[45]);
        // All three reached together: three toasts, one after the other.
        foreach (int reached in new[] { 43, 44, 45 })
        {
            // Each toast shows the localized text of its own achievement key. Nine quarter-second
            // frames let one toast finish before the next is checked.
            Assert.Equal(LocalizationManager.Instance.GetTextByKey("achivment_" + reached), PlayerActions.Show("TextNotificationManager.m_text.text"));
            Engine.Frames(9, 0.25f);
        }
        // The notification animator got exactly three play triggers, one per toast, so no toast
        // was dropped or merged.
        Assert.Equal(new[] { "play", "play", "play" }, GameScene.Get<TextNotificationManager>().GetComponent<Animator>().triggers);
        // Two coin rewards in one window: the pop-up's opening clip gives the next one its Take back.
        PlayerActions.Press("ButtonBadges");
        // The balance is read after the badges window opens, so each Take below is measured from
        // here.
        int coins = gameManager.playerData.coins;
        PlayerActions.Press("PopUp/Take");
        ClosingClip();
        int first = gameManager.playerData.coins;
        Assert.True(first > coins);
        // Press returns false for a button that is not shown, so true here means the second
        // reward's Take came back after the first closing clip.
        Assert.True(PlayerActions.Press("PopUp/Take"));
        Assert.True(gameManager.playerData.coins > first);
        ClosingClip();
        // The third reward is the knife, so the pop-up shows the TakeKnife button instead of Take.
        Assert.True((bool)PlayerActions.Show("AchivmentsManager.takeKnifeRewardButtonGo.activeSelf"));
        PlayerActions.Press("PopUp/TakeKnife");
        // Weapon 96 becomes Selected, not just Open. After the clip, the GUI moves to the weapons
        // window.
        Assert.Equal(ItemState.Selected, gameManager.playerData.weaponStates[96]);
        ClosingClip();
        Assert.Equal(GuiState.Weapons, GameScene.Get<GuiManager>().GetCurrentGuiState());

        GameScene.Start(folder);
        gameManager = GameScene.Get<GameManager>();
        Assert.Equal(AchivmentState.Rewarded, gameManager.playerData.achivmentStates[45]);
        Assert.Equal(ItemState.Selected, gameManager.playerData.weaponStates[96]);
    }

    [Fact]
    public void AClosedAchievementShowsItsProgressAndPaysNothingAndOnceReachedPaysItsRewardWithoutAVideoOffer()
    {
        GameManager gameManager = GameScene.StartPlayed(folder);
        // Five of twenty visits, so the progress fill's x scale should be 5 / 20 = 0.25 while
        // achievement 17 stays Closed.
        gameManager.playerData.gameVisit = 5;
        int coins = gameManager.playerData.coins;
        PlayerActions.Press("ButtonBadges");
        // One frame lets the window open before the check that no reward pop-up shows for a closed
        // achievement.
        Engine.Frame();
        Assert.False((bool)PlayerActions.Show("AchivmentsManager.popUp.gameObject.activeSelf"));
        // Tapping the achievement's toggle shows its progress bar and pays nothing.
        PlayerActions.Press("Group/Toggle (17)");
        Assert.True(GameScene.Shown("AchivmentsManager.progressGo"));
        Assert.Equal(0.25f, ((Vector3)PlayerActions.Show("AchivmentsManager.progressFillImage.rectTransform.localScale")).x, 3);
        Assert.Equal(coins, gameManager.playerData.coins);
        Assert.Equal(AchivmentState.Closed, gameManager.playerData.achivmentStates[17]);

        // Reached: the pop-up offers 150, or 300 after a video.
        gameManager.playerData.gameVisit = 19;
        // From 19 visits, eleven one-second frames reach 20 visits, as in the first test.
        Engine.Frames(11, 1f);
        PlayerActions.Press("Achivments/ButtonClose");
        PlayerActions.Press("ButtonBadges");
        // The x2 text reads 300, double the 150 that the plain Take pays.
        Assert.Equal("300", PlayerActions.Show("AchivmentsManager.x2rewardText.text"));
        // The game never shows the video button (NextReward hides x2takeRewardButtonGo): the plain reward is taken.
        Assert.False(PlayerActions.Press("PopUp/TakeX2"));
        PlayerActions.Press("PopUp/Take");
        // Five frames let the pop-up close before the balance is checked: 150 added, not 300.
        Engine.Frames(5);
        Assert.Equal(coins + 150, gameManager.playerData.coins);
        Assert.Equal(AchivmentState.Rewarded, gameManager.playerData.achivmentStates[17]);
    }

    /// <summary>The reward pop-up's closing clip plays to its end, whose event moves on to the next reward.</summary>
    static void ClosingClip()
    {
        // Three quarter-second frames give 0.75 seconds of game time, which the tests above rely
        // on to carry the clip to its end event.
        Engine.Frames(3, 0.25f);
    }
}
