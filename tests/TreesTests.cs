using System.IO;
using System.Linq;
using Scripts.Utilities;
using UnityEngine;
using Xunit;
using static GameScene;

/// <summary>Trees (climb): height as the score, the best height and its flag, the revive and the drone.</summary>
public class TreesTests : System.IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        AndroidJavaObject.Handlers.Remove("hasVideoAds");
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>From a fresh save to play in Trees (Meditation, then next mode twice), a video loaded.</summary>
    static GameManager PlayTrees(string folder)
    {
        AndroidJavaObject.Handlers["hasVideoAds"] = a => AdNetwork.RewardedVideoLoaded;
        Play(folder);
        return ToTrees();
    }

    static GameManager ToTrees()
    {
        PlayerActions.Press("NextMode");
        PlayerActions.Press("NextMode");
        Engine.Frame();
        GameManager gm = GameScene.Get<GameManager>();
        Assert.Equal(GameMode.Trees, gm.GetGeneratorMode());
        return gm;
    }

    /// <summary>The tree of the group the generator placed around a height (the start group at 0).</summary>
    static string TreeAt(float y)
    {
        string group = new[] { "TreesStart", "Tree0", "Tree1", "Tree2", "Tree3", "Tree4" }
            .First(n => PlayerActions.FindObject(n).activeInHierarchy && Mathf.Abs(PlayerActions.FindObject(n).transform.position.y - y) <= 150);
        return group + "/Left";
    }

    /// <summary>A throw that the flight carries up to y (through a trigger on its way, if given), where the blade sticks in the tree there.</summary>
    static void Climb(GameManager gm, float y, string through = null)
    {
        Transform knife = gm.GetCurrentWeapons();
        string from = TreeAt(knife.position.y);
        Swipe();
        if (through != null) Collide(knife.name + "/HeightTrigger", through);
        knife.position = new Vector3(knife.position.x, y, knife.position.z);
        Collide(knife.name + "/HeightTrigger", from);
        Collide(knife.name + "/Blade", TreeAt(y));
        Assert.True(gm.GetCurrentKnifeRig().isKinematic);
    }

    /// <summary>A throw that misses and falls onto the game-over trigger below.</summary>
    static void Fall(GameManager gm)
    {
        Transform knife = gm.GetCurrentWeapons();
        string from = TreeAt(knife.position.y);
        Swipe();
        Collide(knife.name + "/HeightTrigger", from);
        Collide(knife.name + "/Blade", "GameOverTrigger");
        Assert.Equal(GameState.GameOver, gm.gameState);
    }

    [Fact]
    public void SticksClimbAndALowFallRestartsWithTheBestHeightSavedAndFlagged()
    {
        GameManager gm = PlayTrees(folder);
        Climb(gm, 95);
        Assert.Equal(3, gm.GetActualNumberStat());
        Climb(gm, 185);
        Assert.Equal(6, gm.GetActualNumberStat());
        Wait(2f);
        Assert.Equal(6, gm.CurrentNumberStat);

        // Below the revive height (10) a fall offers nothing: the run restarts from the bottom.
        Fall(gm);
        Wait(0.75f);
        Assert.False(GameScene.Shown("GuiManager.popUpReviveToReward.gameObject"));
        Assert.Equal(GameState.GamePlay, gm.gameState);
        Assert.Equal(0, gm.CurrentNumberStat);
        Assert.Equal(0f, gm.GetKnifePositionY());
        Assert.Equal(6, gm.playerData.treesMaxHeight);
        Transform flag = GameScene.Get<Generator>().transform.Find("TreesFlag");
        Assert.True(flag.gameObject.activeSelf);
        Assert.Equal(185f, flag.position.y, 3);
        Assert.Equal("6", flag.GetComponentInChildren<TextMesh>().text);

        PlayerActions.Press("ButtonHome");
        GameScene.Start(folder);
        Assert.Equal(6, GameScene.Get<GameManager>().playerData.treesMaxHeight);
        Assert.Equal(185f / 30f, GameScene.Get<GameManager>().TreesFlagHeight, 3);
    }

    [Fact]
    public void AHighFallOffersARevive_YesGoesOnFromTheSameHeightThreeTimes_NoRestartsFromTheBottom()
    {
        GameManager gm = PlayTrees(folder);
        Climb(gm, 95);
        Climb(gm, 305);
        Wait(2f);
        Assert.Equal(10, gm.CurrentNumberStat);

        // At the revive height (10) a fall waits on the offer instead of restarting; no restarts from the bottom.
        Fall(gm);
        Wait(0.75f);
        Assert.True(GameScene.Shown("GuiManager.popUpReviveToReward.gameObject"));
        Assert.Equal(GameState.GameOver, gm.gameState);
        Assert.True(PlayerActions.Press("popUpReviveToReward/No"));
        Assert.Equal(GameState.GamePlay, gm.gameState);
        Assert.Equal(0, gm.CurrentNumberStat);
        Assert.Equal(0f, gm.GetKnifePositionY());
        Assert.Equal(10, gm.playerData.treesMaxHeight);

        // Yes plays the video and the knife goes on from where it stuck, the height kept; three times.
        Climb(gm, 95);
        Climb(gm, 305);
        Wait(2f);
        for (int i = 0; i < 3; i++)
        {
            Fall(gm);
            Wait(0.75f);
            Assert.Equal(GameState.GameOver, gm.gameState);
            Assert.True(PlayerActions.Press("popUpReviveToReward/Yes"));
            Engine.Frames(3);
            Assert.Equal(GameState.GamePlay, gm.gameState);
            Assert.Equal(305f, gm.GetKnifePositionY());
            Assert.True(gm.GetCurrentKnifeRig().isKinematic);
            Assert.Equal(10, gm.CurrentNumberStat);
        }
        Climb(gm, 395);
        Assert.Equal(13, gm.GetActualNumberStat());
        Wait(2f);

        // After three revives a fall restarts.
        Fall(gm);
        Wait(0.75f);
        Assert.Equal(GameState.GamePlay, gm.gameState);
        Assert.Equal(0f, gm.GetKnifePositionY());
        Assert.Equal(13, gm.playerData.treesMaxHeight);
    }

    [Fact]
    public void TheDroneClimbsWithTheKnifeAndAKickCountsAndDropsTheChestPrize()
    {
        // The day's quests are set in the save the first run writes as it loses focus; the game is started again, its
        // daily prize taken, and Trees played.
        GameManager gm = PlayTrees(folder);
        gm.dailyQuestsSaveData.currentDayQuests = new[] { 10, 11, 0 }.Select(id => new CurrentDayQuestSavedData(id, 0, false, false)).ToList();
        PlayerActions.Background(true);
        GameScene.Start(folder);
        GameScene.TakeDailyPrizeAndPlay();
        gm = ToTrees();
        Assert.True(GameScene.Shown("GuiManager.droneMessage.gameObject"));
        Transform drone = PlayerActions.FindObject("Drone/Body").transform;

        Climb(gm, 95);
        Assert.False(GameScene.Shown("GuiManager.droneMessage.gameObject"));
        Wait(1.25f);
        Assert.InRange(drone.position.y, 95f, 135f);
        int coins = gm.playerData.coins;

        // Above the first height band the drone is solid: the blade kicks it on the way up.
        Transform knife = gm.GetCurrentWeapons();
        Swipe();
        knife.position = new Vector3(knife.position.x, 135, knife.position.z);
        Collide(knife.name + "/HeightTrigger", "TreesStart/Left");
        Collide(knife.name + "/Blade", "Drone/Body");
        Assert.False(gm.GetCurrentKnifeRig().isKinematic);
        Assert.False(drone.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(1, gm.playerDataU2.droneKickedCount);
        Assert.Equal(new[] { 1, 1 }, Singleton<DailyQuestsControl>.Instance.CurrentDayQuests.Take(2).Select(q => q.progress));
        knife.position = new Vector3(knife.position.x, 185, knife.position.z);
        Collide(knife.name + "/Blade", TreeAt(185));
        Assert.Equal(AchivmentState.Open, gm.playerData.achivmentStates[41]);

        Wait(2.5f);
        Assert.Equal(coins + 50, gm.playerData.coins);
    }

    /// <summary>Two throws a moment apart, both sticking low in the start tree (the left trunks near them shake).</summary>
    static void TwoQuickThrows(GameManager gm, string through = null)
    {
        Climb(gm, 95, through);
        Engine.Frames(10);
        Climb(gm, 105, through);
    }

    [Fact]
    public void ASecondThrustDuringTheTrunksShakeLeavesThemAtRest()
    {
        GameManager gm = PlayTrees(folder);
        Transform[] trunks = PlayerActions.FindObject("TrunksLeft").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();
        Vector3[] rest = trunks.Select(t => t.position).ToArray();
        TwoQuickThrows(gm);
        Wait(2f);
        Assert.Equal(rest, trunks.Select(t => t.position));
    }

    [Fact]
    public void TwoKnivesThroughTheLeavesDuringOneShakeLeaveThemAtRest()
    {
        GameManager gm = PlayTrees(folder);
        Transform leafs = PlayerActions.FindObject("TreesStart/Leafs").transform;
        Vector3 rest = leafs.position;
        TwoQuickThrows(gm, "TreesStart/Leafs");
        Wait(2f);
        Assert.Equal(rest, leafs.position);
    }

    [Fact]
    public void ARestartAfterAClimbThatRanOutOfDroneCoinsShowsNoneOfThem()
    {
        GameManager gm = PlayTrees(folder);
        // Past about 500 the six coins are all out: the next row takes back those far below the drone.
        foreach (float y in new float[] { 95, 185, 305, 395, 485, 605 })
        {
            Climb(gm, y);
            Wait(1.25f);
        }
        Fall(gm);
        Wait(0.75f);
        Assert.True(PlayerActions.Press("popUpReviveToReward/No"));
        Assert.DoesNotContain(PlayerActions.FindObject("Drone/Coins").transform.Cast<Transform>(), c => c.gameObject.activeSelf);
    }
}
