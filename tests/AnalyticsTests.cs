/*
 * Checks what the game reports to its analytics services while it is played. A throw that sticks
 * in Arcade logs Firebase Analytics events with the player's counts. Paid coin packs are tracked
 * with Adjust and logged as Facebook purchases. A SkillCheck event is chosen from the stick ratios
 * of the played modes. The constructor clears the static logs these services record into, so each
 * test sees only its own events. Two helpers read one parameter of one logged event and count
 * Adjust events by token.
 */
using System;
using System.IO;
using System.Linq;
using com.adjust.sdk;
using Facebook.Unity;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class AnalyticsTests : IDisposable
{
    readonly string folder = GameScene.NewSaveFolder();

    public AnalyticsTests()
    {
        // These logs are static and outlive a test instance, so they are cleared on every
        // construction.
        FirebaseAnalytics.Logged.Clear();
        Adjust.Tracked.Clear();
        FB.Purchases.Clear();
    }

    public void Dispose()
    {
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    static object Parameter(string eventName, string parameter)
    {
        // Single throws if the event was logged twice or not at all, so every use also checks that
        // the event was sent exactly once.
        return FirebaseAnalytics.Logged.Single(e => e.Name == eventName).Parameters.Single(p => p.Name == parameter).Value;
    }

    static int Tracked(string token)
    {
        return Adjust.Tracked.Count(e => e.EventToken == token);
    }

    [Fact]
    public void AThrowAndAStickInArcadeRecordTheArcadeEventsWithThePlayersState()
    {
        GameManager gameManager = GameScene.Play(folder);
        // The next-mode arrow from the start mode lands on Endless, the mode whose events are
        // named Arcade.
        PlayerActions.Press("NextMode");
        Engine.Frame();
        Assert.Equal(GameMode.Endless, gameManager.GetGeneratorMode());
        // These are the totals before the throw. The stick event carries each plus one, while the
        // throw event, sent before the stick, still carries the old stick count.
        long throws = gameManager.playerDataU9.allThrows, sticks = gameManager.playerDataU9.allSuccesfullSticks;
        FirebaseAnalytics.Logged.Clear();

        // A throw onto the nearest platform ahead: the knife lands there (the physics' part) and its blade hits it.
        Transform knife = gameManager.GetCurrentWeapons();
        // Picks the closest active platform more than one unit ahead of the knife along x. A
        // platform with no collider of its own is hit through its first child.
        Transform next = PlayerActions.FindObject("Generator/Endless").transform.Cast<Transform>()
            .Where(t => t.gameObject.activeSelf && t.position.x > knife.position.x + 1).OrderBy(t => t.position.x).First();
        Transform hit = next.GetComponent<Collider>() != null ? next : next.GetChild(0);
        string path = "Endless/" + next.name;
        GameScene.Swipe();
        PlayerActions.Collide(knife.name + "/HeightTrigger", path);
        // Placing the knife at the target puts it where the flight would end, so the blade's
        // collision happens on that platform.
        knife.position = hit.position;
        PlayerActions.Collide(knife.name + "/Blade", hit == next ? path : path + "/" + hit.name);
        Engine.Frame();

        // Exactly two events, in this order: the throw, then the stick.
        Assert.Equal(new[] { "ArcadeModeThrowKnife", "ArcadeModeThrowKnifeStickedSuccesfull" }, FirebaseAnalytics.Logged.Select(e => e.Name));
        Assert.Equal((long)gameManager.playerData.coins, Parameter("ArcadeModeThrowKnifeStickedSuccesfull", "GoldAmount"));
        // NoAdsStatus is sent as the string "false", not as a bool.
        Assert.Equal("false", Parameter("ArcadeModeThrowKnifeStickedSuccesfull", "NoAdsStatus"));
        Assert.Equal(throws + 1, Parameter("ArcadeModeThrowKnifeStickedSuccesfull", "AllThrowKnife"));
        Assert.Equal(sticks + 1, Parameter("ArcadeModeThrowKnifeStickedSuccesfull", "AllThrowKnifeStickedSuccesfull"));
        Assert.Equal(sticks, Parameter("ArcadeModeThrowKnife", "AllThrowKnifeStickedSuccesfull"));
    }

    [Fact]
    public void APaidPurchaseRecordsItsRevenueOnceAndTheFirstPurchaseOnlyOnce()
    {
        GameScene.Play(folder);
        GoldenShopTests.OpenGoldenShop();
        // Only what the shop's presses track (the first run tracked its tutorial's end).
        Adjust.Tracked.Clear();
        // A pack that StandInStore has not marked paid does not complete, so nothing is tracked
        // with Adjust and no Facebook purchase is logged.
        PlayerActions.Press("GoldenShop/CoinsPack1");
        Engine.Frames(3);
        Assert.Empty(Adjust.Tracked);
        Assert.Empty(FB.Purchases);

        StandInStore.MarkPaid("com.velsazo.flippyknife.coinspack1");
        PlayerActions.Press("GoldenShop/CoinsPack1");
        Engine.Frames(3);
        // The revenue event carries a transaction id and the same product id that the Facebook
        // purchase logs.
        AdjustEvent revenue = Adjust.Tracked.Single(e => e.EventToken == "s3oq4y");
        Assert.False(string.IsNullOrEmpty(revenue.TransactionId));
        Assert.Equal(revenue.CallbackParameters["ProductID"], FB.Purchases.Single().Parameters["product_id"]);
        Assert.Equal(1, Tracked("6z49gm"));
        Assert.Equal(1, Tracked("a7hqed"));

        StandInStore.MarkPaid("com.velsazo.flippyknife.coinspack3");
        PlayerActions.Press("GoldenShop/CoinsPack3");
        Engine.Frames(3);
        Assert.Equal(2, Tracked("s3oq4y"));
        Assert.Equal(2, FB.Purchases.Count);
        // A second paid pack adds a second revenue event and a second Facebook purchase, while
        // 6z49gm stays at one: it is tracked for the first purchase only.
        Assert.Equal(1, Tracked("6z49gm"));
    }

    [Fact]
    public void TheComplexityEventNamesTheBandOfThePlayedModesAverageRatio()
    {
        GameManager gameManager = GameScene.Play(folder);
        FirebaseAnalytics.Logged.Clear();
        // Each start sends the event three seconds in. Arcade 30:70 and Climb 40:60 played, the other modes not (0:100):
        // (0.43 + 0.67) / 2; then Arcade alone at 20:80, at 80:20, and no mode played.
        foreach (int[] sticks in new[] { new[] { 30, 40 }, new[] { 20, 0 }, new[] { 80, 0 }, new[] { 0, 0 } })
        {
            // Combo stays at 0 sticks of 100 in every round, while Arcade and Climb take the
            // round's stick counts out of 100.
            gameManager.playerComplexity.comboComplexitySticks = 0;
            gameManager.playerComplexity.comboComplexityNotSticks = 100;
            gameManager.playerComplexity.arcadeComplexitySticks = sticks[0];
            gameManager.playerComplexity.arcadeComplexityNotSticks = 100 - sticks[0];
            gameManager.playerComplexity.climbComplexitySticks = sticks[1];
            gameManager.playerComplexity.climbComplexityNotSticks = 100 - sticks[1];
            // Each round sends the app to the background and restarts on the folder, so the game
            // starts with these counts. Three one-second frames reach the event's three-second
            // delay.
            PlayerActions.Background(true);
            GameScene.Start(folder);
            Engine.Frames(3, 1f);
            // The restart builds a new GameManager, so the reference is fetched again before the
            // next round edits it.
            gameManager = GameScene.Get<GameManager>();
        }
        var checks = FirebaseAnalytics.Logged.Where(e => e.Name.StartsWith("SkillCheck")).ToArray();
        // The second round averages Arcade's 20/80 = 0.25 alone, giving Low; the third gives 80/20
        // = 4, giving High. The fourth round, with no mode played, sends no event, so four rounds
        // give three names.
        Assert.Equal(new[] { "SkillCheckMedium", "SkillCheckLow", "SkillCheckHigh" }, checks.Select(e => e.Name));
        // The Medium event carries five parameters.
        Assert.Equal(5, checks[0].Parameters.Length);
    }
}
