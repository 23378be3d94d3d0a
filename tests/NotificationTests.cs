/*
 * Drives the scene's push-message and dynamic-link handlers through the Firebase test hooks, then
 * checks what reaches the save and the screens. Each test gets its own save folder. The
 * constructor clears both hooks before starting the scene on that folder, so no handler from an
 * earlier test is still attached. Dispose deletes the folder.
 */
using System.Collections.Generic;
using System.IO;
using Firebase.DynamicLinks;
using Firebase.Messaging;
using UnityEngine;
using Xunit;

public class NotificationTests : System.IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public NotificationTests()
    {
        FirebaseMessaging.Reset();
        DynamicLinks.Reset();
        GameScene.Start(folder);
    }

    public void Dispose()
    {
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    [Fact]
    public void PushMessageWithRewardGivesItsCoins()
    {
        GameManager gameManager = GameScene.Get<GameManager>();
        int coins = gameManager.playerData.coins;

        // A "Reward" key with a whole-number value adds that many coins and shows the gold pop-up,
        // once the next frame has run.
        FirebaseMessaging.RaiseMessageReceived(new Dictionary<string, string> { { "Reward", "50" } });
        Engine.Frame();

        Assert.Equal(coins + 50, gameManager.playerData.coins);
        Assert.True(GameScene.Shown("GuiManager.getGoldPopUpGo"));
    }

    [Fact]
    public void PushMessageWithoutANumberedRewardGivesNothing()
    {
        GameManager gameManager = GameScene.Get<GameManager>();
        int coins = gameManager.playerData.coins;

        // The first message has no reward key, and the second has a lowercase key and a value that
        // is not a number, so neither changes the coins or shows the pop-up.
        FirebaseMessaging.RaiseMessageReceived(new Dictionary<string, string> { { "title", "hello" } });
        FirebaseMessaging.RaiseMessageReceived(new Dictionary<string, string> { { "reward", "many" } });
        Engine.Frame();

        Assert.Equal(coins, gameManager.playerData.coins);
        Assert.False(GameScene.Shown("GuiManager.getGoldPopUpGo"));
    }

    [Fact]
    public void DynamicLinkLeadsToTheInstallReward()
    {
        // The link arrives before onboarding, and the install reward only shows once consent and
        // the disclaimer have been passed.
        DynamicLinks.RaiseDynamicLinkReceived();
        PlayerActions.Press("gdprWindow/PlayNow");
        PlayerActions.Press("disclaimer/Ok");

        Assert.True(GameScene.Shown("RewardWindow.rewardWindowGo"));
        Assert.True(GameScene.Shown("RewardWindow.weaponGo"));
        Assert.False(GameScene.Shown("SubscriptionControl.subscriptionWindow"));

        PlayerActions.Press("rewardWindowGo/GetGift");
        // Forty frames let the reward window close and the subscription window open; that window
        // stayed hidden while the reward showed.
        Engine.Frames(40);
        Assert.False(GameScene.Shown("RewardWindow.rewardWindowGo"));
        Assert.True(GameScene.Shown("SubscriptionControl.subscriptionWindow"));
        Assert.Equal(ItemState.Open, GameScene.Get<GameManager>().playerData.weaponStates[94]);
    }
}
