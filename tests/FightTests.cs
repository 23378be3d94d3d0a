using System.IO;
using System.Reflection;
using System.Threading;
using Assets.Scripts.Tools;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;
using static GameScene;

/// <summary>Fight mode: rounds against the bot, their rewards and saved levels, and the invites that unlock it.</summary>
public class FightTests : System.IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        AndroidJavaObject.Handlers.Remove("hasVideoAds");
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>From a fresh save to play, then "previous mode" twice from Meditation: Fight. The mode is unlocked by two
    /// invites (the last test plays them); here the save is set up as unlocked unless asked not to.</summary>
    static GameManager ToFight(string folder, bool unlocked, int level = 0)
    {
        GameManager gm = Play(folder);
        Engine.Frame();
        gm.playerDataU4.fightLevel = level;
        gm.playerDataU4.fightLevelUnlocked = unlocked;
        PlayerActions.Press("PrevMode");
        PlayerActions.Press("PrevMode");
        Engine.Frame();
        return gm;
    }

    /// <summary>The player's knife flies from its platform over `over` and sticks in `platform` of the level.</summary>
    static void PlayerSticks(GameManager gm, int level, string over, string platform)
    {
        string knife = gm.GetCurrentWeapons().name;
        Swipe();
        Collide(knife + "/HeightTrigger", "Fight/Level" + level + "/Platforms/" + over);
        Collide(knife + "/Blade", "Fight/Level" + level + "/Platforms/" + platform);
    }

    /// <summary>The player wins the round of the level the game is on, straight onto its last platform.</summary>
    static void WinRound(GameManager gm)
    {
        int level = gm.playerDataU4.fightLevel;
        Assert.True(PlayerActions.Press("fightBossMessage/ButtonFight"));
        Wait(2f);
        PlayerSticks(gm, level, "Start", "Final");
        Wait(1f);
    }

    /// <summary>The bot's knife, thrown on its own, flies over `over` and lands in `platform` with `part`.</summary>
    static void BotLands(int level, string over, string part, string platform)
    {
        Collide("Bot" + level + "/HeightTrigger", "Fight/Level" + level + "/Platforms/" + over);
        Collide("Bot" + level + "/" + part, "Fight/Level" + level + "/Platforms/" + platform);
    }

    static bool BotThrown()
    {
        return !((Rigidbody)PlayerActions.Show("BotsManager.curBotControl.thisRig")).isKinematic;
    }

    static bool BarShown(string bars, int index)
    {
        return ((GameObject[])PlayerActions.Show("FightPositionCounter." + bars))[index].activeSelf;
    }

    static ShopItems Shop()
    {
        return (ShopItems)PlayerActions.Show("ShopManager.shopData");
    }

    /// <summary>The knives a fight can still give.</summary>
    static int ClosedKnives()
    {
        return Shop().GetAllClosedNonDonateWeapons().Length;
    }

    [Fact]
    public void ARoundWonByThePlayerPaysAndSavesTheLevel()
    {
        AndroidJavaObject.Handlers["hasVideoAds"] = a => AdNetwork.RewardedVideoLoaded;
        GameManager gm = ToFight(folder, true);
        Assert.Equal(GameMode.Fight, gm.GetGeneratorMode());
        Assert.True(GameScene.Shown("GuiManager.fightBossMessage.gameObject"));
        Assert.True(PlayerActions.FindObject("Fight/Level0").activeInHierarchy);
        int coins = gm.playerData.coins;

        // The boss message starts the 2 s timer; then the bot throws on its own.
        Assert.True(PlayerActions.Press("fightBossMessage/ButtonFight"));
        Assert.True(GameScene.Shown("GuiManager.fightTimer"));
        Wait(1.75f);
        Assert.False(BotThrown());
        Wait(2f);
        Assert.True(BotThrown());

        // The player's blade takes the coin on the way: 5 coins once it has flown to the counter.
        Swipe();
        Collide(gm.GetCurrentWeapons().name + "/Blade", "Fight/Level0/Coin");
        Wait(1.25f);
        Assert.Equal(coins + 5, gm.playerData.coins);
        Assert.False(PlayerActions.FindObject("Fight/Level0/Coin").activeSelf);
        Collide(gm.GetCurrentWeapons().name + "/HeightTrigger", "Fight/Level0/Platforms/Start");
        Collide(gm.GetCurrentWeapons().name + "/Blade", "Fight/Level0/Platforms/Platform1");
        Assert.True(BarShown("playerCount", 0));
        Assert.False(BarShown("playerCount", 1));

        PlayerSticks(gm, 0, "Platform1", "Final");
        Assert.True(PlayerActions.FindObject("Level0/Platforms/Final/WinParticles").activeSelf);
        Wait(1f);
        Assert.True(GameScene.Shown("FightGeneration.winRoundWindow"));
        Assert.Equal("#1", PlayerActions.Show("FightGeneration.roundText.text"));
        Assert.Equal("10", PlayerActions.Show("FightGeneration.rewardCount.text"));
        Assert.Equal("20", PlayerActions.Show("FightGeneration.adsRewardCount.text"));
        Assert.Equal(1, gm.playerDataU4.maxFightLevel);

        Assert.True(PlayerActions.Press("FightGeneration/winRoundWindow/ButtonNext"));
        Assert.Equal(coins + 15, gm.playerData.coins);
        Assert.Equal(1, gm.playerDataU4.fightLevel);
        Assert.False(PlayerActions.FindObject("Fight/Level0").activeInHierarchy);
        Assert.True(PlayerActions.FindObject("Fight/Level1").activeInHierarchy);
        Assert.Equal("Bot1", PlayerActions.Show("BotsManager.curBotControl.name"));

        // The round window's exit clip hides it.
        Wait(1f);
        Assert.False(GameScene.Shown("FightGeneration.winRoundWindow"));

        // The second round won, the reward doubled by the rewarded video: 2 × 10 × 2.
        Wait(1.5f);
        PlayerSticks(gm, 1, "Start", "Final");
        Wait(1f);
        Assert.Equal("#2", PlayerActions.Show("FightGeneration.roundText.text"));
        Assert.True((bool)PlayerActions.Show("FightGeneration.nextRoundAdsButton.interactable"));
        Assert.True(PlayerActions.Press("FightGeneration/winRoundWindow/ButtonNextAds"));
        Assert.Equal(coins + 55, gm.playerData.coins);
        Assert.Equal(2, gm.playerDataU4.fightLevel);

        PlayerActions.Press("ButtonHome");
        GameScene.Start(folder);
        gm = GameScene.Get<GameManager>();
        Assert.Equal(2, gm.playerDataU4.fightLevel);
        Assert.Equal(2, gm.playerDataU4.maxFightLevel);
        Assert.Equal(coins + 55, gm.playerData.coins);
    }

    [Fact]
    public void ARoundWonByTheBotPaysNothingAndDecliningGoesBackToTheFirstLevel()
    {
        GameManager gm = ToFight(folder, true, 1);
        int coins = gm.playerData.coins;
        Assert.True(PlayerActions.Press("fightBossMessage/ButtonFight"));
        Wait(4f);
        Assert.True(BotThrown());

        // A landing on the handle fails: the bot goes back and throws again.
        BotLands(1, "Start", "Handle", "Platform1");
        Wait(0.5f);
        Assert.False(BotThrown());
        Assert.False(BarShown("enemyCount", 0));
        Wait(2f);
        Assert.True(BotThrown());

        // The bot's blade takes the coin for nothing.
        Collide("Bot1/Blade", "Fight/Level1/Coin");
        Wait(1.25f);
        Assert.Equal(coins, gm.playerData.coins);
        Assert.False(PlayerActions.FindObject("Fight/Level1/Coin").activeSelf);

        BotLands(1, "Start", "Blade", "Platform2");
        Assert.True(BarShown("enemyCount", 1));
        Assert.False(BarShown("enemyCount", 2));
        Wait(2.5f);
        BotLands(1, "Platform2", "Blade", "Final");
        Assert.True(BarShown("enemyCount", 2));
        Assert.True(GameScene.Shown("FightGeneration.loseRoundWindow"));

        // A late stick of the player on the last platform wins nothing.
        PlayerSticks(gm, 1, "Start", "Final");
        Wait(1f);
        Assert.False(GameScene.Shown("FightGeneration.winRoundWindow"));
        Assert.Equal(coins, gm.playerData.coins);
        Assert.Equal(0, gm.playerDataU4.maxFightLevel);

        // Continue keeps the level; letting the countdown run out goes back to the first level.
        Assert.True(PlayerActions.Press("FightGeneration/loseRoundWindow/ButtonYes"));
        Assert.Equal(1, gm.playerDataU4.fightLevel);
        Assert.True(PlayerActions.FindObject("Fight/Level1").activeInHierarchy);
        Wait(4f);
        BotLands(1, "Start", "Blade", "Final");
        Wait(5.25f);
        Assert.Equal(0, gm.playerDataU4.fightLevel);
        Assert.True(PlayerActions.FindObject("Fight/Level0").activeInHierarchy);
        Assert.False(PlayerActions.FindObject("Fight/Level1").activeInHierarchy);
        Assert.Equal(coins, gm.playerData.coins);
    }

    [Fact]
    public void TheLastLevelRewardsAKnifeAndCoinsOnceNoKnifeIsLeft()
    {
        GameManager gm = ToFight(folder, true, 2);
        int closed = ClosedKnives();
        WinRound(gm);
        Assert.True(GameScene.Shown("FightGeneration.winBattleWindow"));
        Assert.False(GameScene.Shown("FightGeneration.winRoundWindow"));
        Assert.Equal(3, gm.playerDataU4.maxFightLevel);

        // Through the reward window: the knife shown there becomes the player's.
        Assert.True(PlayerActions.Press("FightGeneration/winBattleWindow/ButtonTakeReward"));
        Assert.True(GameScene.Shown("RewardWindow.rewardWindowGo"));
        int knife = (int)PlayerActions.Show("RewardWindow.rewardPrizeParams.knifeIndex");
        Assert.Equal(ItemState.Closed, Shop()[knife].state);
        Assert.True(PlayerActions.FindObject("weaponGo/Knife" + knife).activeSelf);
        Assert.True(PlayerActions.Press("rewardWindowGo/GetGift"));
        Wait(0.5f);
        Assert.Equal(ItemState.Selected, Shop()[knife].state);
        Assert.Equal(closed - 1, ClosedKnives());
        Assert.Equal(0, gm.playerDataU4.fightLevel);
        Assert.Equal(GuiState.Weapons, gm.GetGuiState());

        // Through the knife button: the knife it picks becomes the player's too.
        gm.playerDataU4.fightLevel = 2;
        // The shop opened from the menu closes back to it.
        Assert.True(PlayerActions.Press("Weapons/ButtonClose"));
        Assert.True(PlayerActions.Press("ButtonPlay"));
        Engine.Frame();
        WinRound(gm);
        Assert.True(PlayerActions.Press("FightGeneration/winBattleWindow/ButtonTakeKnife"));
        Engine.Frame();
        Assert.Equal(closed - 2, ClosedKnives());
        int picked = Shop().GetShopItemIndex(Shop().GetSelected());
        Assert.NotEqual(knife, picked);
        Assert.Equal(ItemState.Open, Shop()[knife].state);
        Assert.Equal(GuiState.Weapons, gm.GetGuiState());

        // No knife left to win: the reward window pays the coins.
        foreach (ShopItem item in Shop().GetAllClosedNonDonateWeapons()) item.state = ItemState.Open;
        gm.playerDataU4.fightLevel = 2;
        Assert.True(PlayerActions.Press("Weapons/ButtonClose"));
        Assert.True(PlayerActions.Press("ButtonHome"));
        Assert.True(PlayerActions.Press("ButtonPlay"));
        Engine.Frame();
        WinRound(gm);
        int coins = gm.playerData.coins;
        Assert.True(PlayerActions.Press("FightGeneration/winBattleWindow/ButtonTakeReward"));
        Assert.Equal("500", PlayerActions.Show("RewardWindow.coinsAmountText.text"));
        Assert.True(PlayerActions.Press("rewardWindowGo/GetGift"));
        Wait(4f);
        Assert.Equal(coins + 500, gm.playerData.coins);
        Assert.Equal(GuiState.Menu, gm.GetGuiState());

        GameScene.Start(folder);
        gm = GameScene.Get<GameManager>();
        Assert.Equal(ItemState.Selected, gm.playerData.weaponStates[picked]);
        Assert.Equal(ItemState.Open, gm.playerData.weaponStates[knife]);
        Assert.Equal(coins + 500, gm.playerData.coins);
    }

    [Fact]
    public void TwoInvitesKeptOpenPastTheLagUnlockTheMode()
    {
        GameManager gm = ToFight(folder, false);
        Assert.False(gm.IsFightLevelUnlocked());
        Assert.True(PlayerActions.Press("fightBossMessage/ButtonFight"));
        Assert.True(GameScene.Shown("GuiManager.invitePopUp"));
        Assert.False(GameScene.Shown("GuiManager.fightTimer"));
        InviteControl invite = GameScene.Get<InviteControl>();
        typeof(InviteControl).GetField("inviteLag", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(invite, 0.5f);

        // A sheet closed at once counts nothing; each one kept open past the lag counts one invite.
        // The pop-up's invite button comes in with its entry clip.
        Wait(1f);
        Assert.True(PlayerActions.Press("invitePopUp/ButtonYes"));
        Assert.Contains("http://onelink.example/app", NPBinding.Sharing.LastSheet.Text);
        Assert.Contains("Can you beat it?", NPBinding.Sharing.LastSheet.Text);
        NPBinding.Sharing.Finish(eShareResult.CLOSED);
        Assert.True(((Image[])PlayerActions.Show("InviteControl.locked"))[0].enabled);
        for (int i = 1; i <= 2; i++)
        {
            Assert.False(gm.IsFightLevelUnlocked());
            Assert.True(PlayerActions.Press("invitePopUp/ButtonYes"));
            // The game times the open sheet by the wall clock (DateTime.Now), not by engine time: a real wait.
            Thread.Sleep(600);
            NPBinding.Sharing.Finish(eShareResult.CLOSED);
            Assert.Equal(i + "/2", PlayerActions.Show("InviteControl.countText.text"));
            Assert.False(((Image[])PlayerActions.Show("InviteControl.locked"))[i - 1].enabled);
            Assert.True(((Image[])PlayerActions.Show("InviteControl.unlocked"))[i - 1].enabled);
        }

        // The second one unlocks the mode: the pop-up leaves and the round starts.
        Assert.True(gm.IsFightLevelUnlocked());
        Assert.Contains("exit", ((GameObject)PlayerActions.Show("GuiManager.invitePopUp")).GetComponent<Animator>().triggers);
        Assert.True(GameScene.Shown("GuiManager.fightTimer"));
        Wait(4f);
        Assert.True(BotThrown());

        // Kept in the save written on the way home (a reload in the swipe tutorial starts afresh).
        PlayerActions.Press("ButtonHome");
        PlayerDataU4 saved;
        Assert.True(new DataManager(SerializerType.Json).TryLoad(Path.Combine(folder, "playerData"), "save5", out saved));
        Assert.True(saved.fightLevelUnlocked);
    }
}
