using System;
using System.IO;
using UnityEngine;
using Xunit;
using static GameScene;

public class SocialTests : IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public SocialTests()
    {
        Social.Reset();
    }

    public void Dispose()
    {
        Social.Reset();
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    GameManager gameManager { get { return GameScene.Get<GameManager>(); } }

    void StartPlaying()
    {
        Play(folder);
    }

    [Fact]
    public void BestScoresLandOnEachModesLeaderboard()
    {
        StartPlaying();
        Assert.True(Social.localUser.authenticated);
        Assert.Equal("local-user", PlayerPrefs.GetString("localUserId"));
        gameManager.playerData.meditationMaxThrust = 5;
        gameManager.playerData.endlessTotalObjects = 34;
        gameManager.playerData.treesMaxHeight = 12;
        gameManager.playerData.targetMaxCombo = 7;

        PlayerActions.Focus(false);
        Assert.Equal(new long[] { 5 }, Social.ReportedScores("YOUR_LEADERBOARD_ID_ZEN"));
        Assert.Equal(new long[] { 34 }, Social.ReportedScores("YOUR_LEADERBOARD_ID_CABIN"));
        Assert.Equal(new long[] { 12 }, Social.ReportedScores("YOUR_LEADERBOARD_ID_SEQUOIA"));
        Assert.Equal(new long[] { 7 }, Social.ReportedScores("YOUR_LEADERBOARD_ID_TARGET"));

        PlayerActions.Press("GuiManager", "ButtonLeadersBoard");
        Assert.Equal(new long[] { 34, 34 }, Social.ReportedScores("YOUR_LEADERBOARD_ID_CABIN"));
        Assert.Equal(1, Social.LeaderboardUIShown);
    }

    [Fact]
    public void ZeroBestsAndAStartWithoutSignInSendNothingUntilTheLeaderboardButtonSignsIn()
    {
        // A zero best is not sent.
        StartPlaying();
        gameManager.playerData.endlessTotalObjects = 34;
        gameManager.playerDataU3.skipSocialAuthenticate = true;
        PlayerActions.Focus(false);
        Assert.Equal(new long[] { 34 }, Social.ReportedScores("YOUR_LEADERBOARD_ID_CABIN"));
        Assert.Empty(Social.ReportedScores("YOUR_LEADERBOARD_ID_ZEN"));

        // The next start skips the sign-in: no score is sent until the player signs in.
        Social.Reset();
        GameScene.Start(folder);
        Assert.False(Social.localUser.authenticated);
        PlayerActions.Focus(false);
        Assert.Empty(Social.ReportedScores("YOUR_LEADERBOARD_ID_CABIN"));

        PlayerActions.Press("GuiManager", "ButtonLeadersBoard");
        Assert.True(Social.localUser.authenticated);
        Assert.Equal(1, Social.LeaderboardUIShown);
        Assert.False(gameManager.playerDataU3.skipSocialAuthenticate);
    }

    [Fact]
    public void EndlessRecordShowsItsWindowAndASecondWithin30MinutesHasNoShareReward()
    {
        StartPlaying();
        PlayerActions.Press("GuiManager", "ButtonSwitchMode", "True");
        Assert.Equal(GameMode.Endless, gameManager.GetGeneratorMode());
        gameManager.playerData.endlessTotalObjects = 42;

        PlayerActions.Press("GuiManager", "ButtonShootEndlessRecord");
        Engine.Frames(2);
        Assert.True(GameScene.Shown("GuiManager.newRecord"));
        Assert.Equal("42", PlayerActions.Show("GuiManager.recordText.text"));
        Assert.True(GameScene.Shown("GuiManager.shareReward"));
        PlayerActions.Focus(false);

        GameScene.Start(folder);
        PlayerActions.Press("GuiManager", "ButtonSwitchMode", "True");
        PlayerActions.Press("GuiManager", "ButtonShootEndlessRecord");
        Assert.True(GameScene.Shown("GuiManager.newRecord"));
        Assert.False(GameScene.Shown("GuiManager.shareReward"));
    }

    [Fact]
    public void AFullRecordIsMarkedNewAndOutsideEndlessAlwaysHasTheShareReward()
    {
        StartPlaying();
        gameManager.playerData.lastEndlessNewRecordShare = DateTime.UtcNow.AddMinutes(-10);
        Assert.Equal(GameMode.Meditation, gameManager.GetGeneratorMode());

        gameManager.FullRecordTakeScreenshoot(7);
        PlayerActions.Press("GuiManager", "ButtonNewRecordNotify");
        Assert.True(GameScene.Shown("GuiManager.newRecord"));
        Assert.Equal("7", PlayerActions.Show("GuiManager.recordText.text"));
        Assert.True(GameScene.Shown("GuiManager.newRecordTextGo"));
        Assert.True(GameScene.Shown("GuiManager.shareReward"));
    }
}
