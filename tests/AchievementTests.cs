using System.IO;
using UnityEngine;
using Xunit;

public class AchievementTests : System.IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    [Fact]
    public void TheTwentiethVisitOpensTheAchievementWhoseRewardIsPaidOnceAndKept()
    {
        GameManager gameManager = GameScene.StartPlayed(folder);
        gameManager.playerData.gameVisit = 19;
        Engine.Frames(9, 1f);
        Assert.Equal(AchivmentState.Closed, gameManager.playerData.achivmentStates[17]);
        Engine.Frames(2, 1f);
        Assert.Equal(20, gameManager.playerData.gameVisit);
        Assert.Equal(AchivmentState.Open, gameManager.playerData.achivmentStates[17]);
        Assert.Equal("Come back to the game 20 times", PlayerActions.Show("TextNotificationManager.m_text.text"));

        int coins = gameManager.playerData.coins;
        PlayerActions.Press("GuiManager", "ButtonAchivments");
        Assert.True((bool)PlayerActions.Show("AchivmentsManager.popUp.gameObject.activeSelf"));
        Assert.Equal("150", PlayerActions.Show("AchivmentsManager.rewardText.text"));
        PlayerActions.Press("AchivmentsManager", "RewardButton");
        Assert.Equal(coins + 150, gameManager.playerData.coins);
        Assert.False((bool)PlayerActions.Show("AchivmentsManager.rewardButton.interactable"));
        PlayerActions.Press("AchivmentsManager", "NextReward");
        Assert.False((bool)PlayerActions.Show("AchivmentsManager.popUp.gameObject.activeSelf"));

        // Shown again: nothing left to take.
        PlayerActions.Press("GuiManager", "ButtonAchivments");
        PlayerActions.Press("GuiManager", "ButtonAchivments");
        Assert.Equal(GuiState.Achivments, GameScene.Get<GuiManager>().GetCurrentGuiState());
        Assert.False((bool)PlayerActions.Show("AchivmentsManager.popUp.gameObject.activeSelf"));
        Assert.Equal(coins + 150, gameManager.playerData.coins);

        GameScene.Start(folder);
        gameManager = GameScene.Get<GameManager>();
        Assert.Equal(AchivmentState.Rewarded, gameManager.playerData.achivmentStates[17]);
        Assert.Equal(coins + 150, gameManager.playerData.coins);
    }

    [Fact]
    public void AKnifeRewardOpensTheKnifeAndTheShop()
    {
        GameManager gameManager = GameScene.StartPlayed(folder);
        for (int i = 42; i <= 43; i++) gameManager.playerData.achivmentStates[i] = AchivmentState.Rewarded;
        gameManager.playerDataU2.allEarnedCoins = 99990;
        gameManager.SavePlayerData();
        GameScene.Start(folder);
        gameManager = GameScene.Get<GameManager>();

        gameManager.SetMoney(10);
        Assert.Equal(AchivmentState.Open, gameManager.playerData.achivmentStates[45]);
        // Both reached together: two toasts, one after the other.
        Assert.Equal(LocalizationManager.Instance.GetTextByKey("achivment_44"), PlayerActions.Show("TextNotificationManager.m_text.text"));
        Engine.Frames(9, 0.25f);
        Assert.Equal(LocalizationManager.Instance.GetTextByKey("achivment_45"), PlayerActions.Show("TextNotificationManager.m_text.text"));
        Assert.Equal(new[] { "play", "play" }, GameScene.Get<TextNotificationManager>().GetComponent<Animator>().triggers);
        PlayerActions.Press("GuiManager", "ButtonAchivments");
        PlayerActions.Press("AchivmentsManager", "RewardButton");
        PlayerActions.Press("AchivmentsManager", "NextReward");
        Assert.True((bool)PlayerActions.Show("AchivmentsManager.takeKnifeRewardButtonGo.activeSelf"));
        PlayerActions.Press("AchivmentsManager", "RewardButton");
        Assert.Equal(ItemState.Selected, gameManager.playerData.weaponStates[96]);
        PlayerActions.Press("AchivmentsManager", "NextReward");
        Assert.Equal(GuiState.Weapons, GameScene.Get<GuiManager>().GetCurrentGuiState());

        GameScene.Start(folder);
        gameManager = GameScene.Get<GameManager>();
        Assert.Equal(AchivmentState.Rewarded, gameManager.playerData.achivmentStates[45]);
        Assert.Equal(ItemState.Selected, gameManager.playerData.weaponStates[96]);
    }

    [Fact]
    public void AClosedAchievementShowsItsProgressAndPaysNothingAndTheVideoPaysTwiceTheReward()
    {
        GameManager gameManager = GameScene.StartPlayed(folder);
        gameManager.playerData.gameVisit = 5;
        int coins = gameManager.playerData.coins;
        PlayerActions.Press("GuiManager", "ButtonAchivments");
        Engine.Frame();
        Assert.False((bool)PlayerActions.Show("AchivmentsManager.popUp.gameObject.activeSelf"));
        Toggle(17).isOn = true;
        Assert.True(GameScene.Shown("AchivmentsManager.progressGo"));
        Assert.Equal(0.25f, ((Vector3)PlayerActions.Show("AchivmentsManager.progressFillImage.rectTransform.localScale")).x, 3);
        Assert.Equal(coins, gameManager.playerData.coins);
        Assert.Equal(AchivmentState.Closed, gameManager.playerData.achivmentStates[17]);

        // Reached: the pop-up offers 150, or 300 after a video.
        gameManager.playerData.gameVisit = 19;
        Engine.Frames(11, 1f);
        PlayerActions.Press("GuiManager", "ButtonAchivments");
        PlayerActions.Press("GuiManager", "ButtonAchivments");
        Assert.Equal("300", PlayerActions.Show("AchivmentsManager.x2rewardText.text"));
        PlayerActions.Press("AchivmentsManager", "AdsRewardButton");
        Engine.Frames(5);
        Assert.Equal(coins + 300, gameManager.playerData.coins);
        Assert.Equal(AchivmentState.Rewarded, gameManager.playerData.achivmentStates[17]);
    }

    static UnityEngine.UI.Toggle Toggle(int index)
    {
        return PlayerActions.FindObject("Group/Toggle (" + index + ")").GetComponent<UnityEngine.UI.Toggle>();
    }
}
