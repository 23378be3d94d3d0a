/*
 * Covers the social features through the scene. Best scores are reported to each mode's
 * leaderboard when the game goes to the background. A skipped sign-in sends nothing. A manual
 * sign-in from the leaderboard button also signs in the cloud user. The new-record window shows
 * with or without its share reward. Social is reset in the constructor and in Dispose because its
 * signed-in user and reported scores are shared state the tests read. gameManager is looked up on
 * every use, so it stays correct after a restart replaces the scene's GameManager.
 */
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

    /// <summary>A throw that turns and sticks in the Meditation stump.</summary>
    void Stick()
    {
        // The name is read before the swipe because every collider path starts with it. The
        // triggers fire in the order height, turn, blade.
        string knife = gameManager.GetCurrentWeapons().name;
        Swipe();
        Collide(knife + "/HeightTrigger", "Stump");
        Collide(knife + "/TurnTrigger", "TurnZone");
        Collide(knife + "/Blade", "Stump");
    }

    [Fact]
    public void BestScoresLandOnEachModesLeaderboard()
    {
        StartPlaying();
        Assert.True(Social.localUser.authenticated);
        // After the automatic sign-in, the local user's id is kept in PlayerPrefs as local-user.
        Assert.Equal("local-user", PlayerPrefs.GetString("localUserId"));
        gameManager.playerData.meditationMaxThrust = 5;
        gameManager.playerData.endlessTotalObjects = 34;
        gameManager.playerData.treesMaxHeight = 12;
        gameManager.playerData.targetMaxCombo = 7;

        // The bests set above are reported only when the game goes to the background, and each
        // leaderboard receives exactly one score.
        PlayerActions.Background(true);
        Assert.Equal(new long[] { 5 }, Social.ReportedScores("YOUR_LEADERBOARD_ID_ZEN"));
        Assert.Equal(new long[] { 34 }, Social.ReportedScores("YOUR_LEADERBOARD_ID_CABIN"));
        Assert.Equal(new long[] { 12 }, Social.ReportedScores("YOUR_LEADERBOARD_ID_SEQUOIA"));
        Assert.Equal(new long[] { 7 }, Social.ReportedScores("YOUR_LEADERBOARD_ID_TARGET"));
    }

    [Fact]
    public void ZeroBestsAndAStartWithoutSignInSendNothing()
    {
        // A zero best is not sent (the first run's tutorial played Meditation only).
        StartPlaying();
        gameManager.playerData.endlessTotalObjects = 34;
        // The flag is saved by this background and takes effect at the next start.
        gameManager.playerDataU3.skipSocialAuthenticate = true;
        PlayerActions.Background(true);
        // Only Endless has a nonzero best here, so it is sent, while the Trees board (SEQUOIA)
        // gets nothing.
        Assert.Equal(new long[] { 34 }, Social.ReportedScores("YOUR_LEADERBOARD_ID_CABIN"));
        Assert.Empty(Social.ReportedScores("YOUR_LEADERBOARD_ID_SEQUOIA"));

        // The next start skips the sign-in: no score is sent.
        Social.Reset();
        GameScene.Start(folder);
        Assert.False(Social.localUser.authenticated);
        PlayerActions.Background(true);
        Assert.Empty(Social.ReportedScores("YOUR_LEADERBOARD_ID_CABIN"));
    }

    [Fact]
    public void AManualSignInFromTheLeaderboardButtonStartsTheCloudSave()
    {
        // A start whose automatic sign-in was skipped, with no platform user handed to the cloud yet.
        StartPlaying();
        gameManager.playerDataU3.skipSocialAuthenticate = true;
        PlayerPrefs.SetString("localUserId", string.Empty);
        PlayerActions.Background(true);
        Social.Reset();
        GameScene.Start(folder);
        Assert.False(GameScene.Get<FirebaseStorageControl>().Authenticated);

        // The leaderboard button's handler (the scene hides the button at start).
        GameScene.Get<GuiManager>().ButtonLeadersBoard();
        // Five frames let the sign-in finish: the leaderboard UI opens once, the cloud user is
        // signed in and the id is stored again.
        Engine.Frames(5);
        Assert.Equal(1, Social.LeaderboardUIShown);
        Assert.True(gameManager.IsFirebaseUserSigned);
        Assert.Equal("local-user", PlayerPrefs.GetString("localUserId"));
    }

    [Fact]
    public void EndlessRecordShowsItsWindowAndASecondWithin30MinutesHasNoShareReward()
    {
        StartPlaying();
        PlayerActions.Press("NextMode");
        // One NextMode from Meditation gives Endless.
        Assert.Equal(GameMode.Endless, gameManager.GetGeneratorMode());
        gameManager.playerData.endlessTotalObjects = 42;

        PlayerActions.Press("EndlessTakeShoot");
        Engine.Frames(2);
        // After two frames the window shows the 42 just set, together with the share reward.
        Assert.True(GameScene.Shown("GuiManager.newRecord"));
        Assert.Equal("42", PlayerActions.Show("GuiManager.recordText.text"));
        Assert.True(GameScene.Shown("GuiManager.shareReward"));
        // Today's daily prize already taken, so the next start goes straight to the menu.
        gameManager.playerDataU4.dailyPrizeLastDay = DateTime.UtcNow;
        // The restart follows within 30 minutes of the first record, so the second Endless record
        // shows its window without the share reward.
        PlayerActions.Background(true);

        GameScene.Start(folder);
        PlayerActions.Press("ButtonPlay");
        PlayerActions.Press("NextMode");
        PlayerActions.Press("EndlessTakeShoot");
        Assert.True(GameScene.Shown("GuiManager.newRecord"));
        Assert.False(GameScene.Shown("GuiManager.shareReward"));
    }

    [Fact]
    public void AFullRecordIsMarkedNewAndOutsideEndlessAlwaysHasTheShareReward()
    {
        StartPlaying();
        // A share 10 minutes ago would block the reward in Endless. The reward still showing in
        // Meditation shows the limit applies to Endless only.
        gameManager.playerData.lastEndlessNewRecordShare = DateTime.UtcNow.AddMinutes(-10);
        Assert.Equal(GameMode.Meditation, gameManager.GetGeneratorMode());
        int best = gameManager.playerData.meditationMaxThrust;

        // Two sticks in a row beat the tutorial's best; the series ends and the record notice shows.
        Stick();
        Stick();
        Wait(3.5f);
        // The best is raised by the throws themselves, not set by the test.
        Assert.True(gameManager.playerData.meditationMaxThrust > best);
        PlayerActions.Press("newRecordNotify/Open");
        Assert.True(GameScene.Shown("GuiManager.newRecord"));
        Assert.Equal(gameManager.playerData.meditationMaxThrust.ToString(), PlayerActions.Show("GuiManager.recordText.text"));
        // newRecordTextGo is what marks the record as new.
        Assert.True(GameScene.Shown("GuiManager.newRecordTextGo"));
        Assert.True(GameScene.Shown("GuiManager.shareReward"));
    }
}
