/*
 * Turns gameplay counters on the game manager's player data into achievement requests through the
 * achievements manager. Knife-thrust and knife-target events each schedule a throw check one frame
 * later. That check bumps the total and in-a-row throw counters, copies the current mode's
 * statistic into its per-mode field, then tests every threshold ladder; game over resets the
 * in-a-row count. The public checks are called from outside once the caller has updated the
 * matching counters. A ten-second coroutine started in Start counts a game visit, and resuming
 * after a pause longer than five minutes starts it again.
 */
#region

using System.Collections;
using System.Linq;
using Command;
using Scripts.Utilities;
using UnityEngine;

#endregion

public class AchivmentsControl : Singleton<AchivmentsControl>
{
    /// <summary>
    /// Kept in a field so each start of the visit coroutine reuses one wait object instead of
    /// allocating a new one.
    /// </summary>
    private readonly WaitForSeconds wait10s = new WaitForSeconds(10f);
    private AchivmentsManager achivmentsManager;
    private Generator generator;
    private GameManager gameManager;
    private ShopManager shopManager;
    private Coroutine gameVisitsCoroutine;
    /// <summary>
    /// Written on pause and on any resume within 300 seconds; read on resume to decide whether the
    /// visit timer starts again.
    /// </summary>
    private System.DateTime pauseTime;

    private void Awake()
    {
        // Reads the singleton Instance before the services are fetched; the returned value itself
        // is not used.
        var instance = Instance;
        achivmentsManager = ServiceProvider.AchivmentsManager;
        generator = ServiceProvider.Generator;
        gameManager = ServiceProvider.GameManager;
        shopManager = ServiceProvider.ShopManager;

        // Both handlers ignore their arguments and run the same deferred check, so every thrust
        // and every target hit counts as one throw.
        EventManager.onKnifeThrusted += (position, newThrust) => StartCoroutine(CheckThrowsPause());
        EventManager.onKnifeTarget += (ref int points) => StartCoroutine(CheckThrowsPause());
        // Game over ends the streak, so the in-a-row counter behind achievement 16 starts again
        // from zero.
        EventManager.onGameOver += (ref Collider col) => gameManager.playerData.rowThrows = 0;
    }

    private void Start()
    {
        gameVisitsCoroutine = StartCoroutine(CheckGameVisit());
        CheckAhievementWeapons();
        CheckPromoAchievement();
    }

    private void OnApplicationPause(bool pause)
    {
        // A resume more than 300 seconds after the recorded pause starts a fresh ten-second visit
        // timer; every other call just records the current time.
        if (!pause && (System.DateTime.Now - pauseTime).TotalSeconds > 300)
        {
            // No restart happens when no visit coroutine has been started yet, such as a pause
            // event that arrives before Start.
            if (gameVisitsCoroutine == null) return;
            StopCoroutine(gameVisitsCoroutine);
            gameVisitsCoroutine = StartCoroutine(CheckGameVisit());
        }
        else
        {
            pauseTime = System.DateTime.Now;
        }
    }

    private IEnumerator CheckThrowsPause()
    {
        // Waits one frame, so the check runs after the event that scheduled it has finished.
        yield return null;
        CheckThrows();
    }

    private void CheckThrows()
    {
        gameManager.playerData.throws++;
        gameManager.playerData.rowThrows++;
        // Endless copies its object total rather than the mode statistic; any mode not listed
        // leaves every per-mode field unchanged.
        switch (generator.mode)
        {
            case GameMode.Endless:
                gameManager.playerData.endleesThrows = gameManager.playerData.endlessTotalObjects;
                break;
            case GameMode.Meditation:
                gameManager.playerData.meditationThrows = gameManager.GetActualNumberStat();
                break;
            case GameMode.Trees:
                gameManager.playerData.treesThrows = gameManager.GetActualNumberStat();
                break;
            case GameMode.Target:
                gameManager.playerData.targetThrows = gameManager.GetActualNumberStat();
                break;
        }

        // These milestones test exact equality, so each fires only on the throw that reaches it:
        // the 50th throw requests 1, while the 51st requests nothing here.
        if (gameManager.playerData.throws == 10)
        {
            achivmentsManager.NewAchivment(0);
        }
        else if (gameManager.playerData.throws == 50)
        {
            achivmentsManager.NewAchivment(1);
        }
        else if (gameManager.playerData.throws == 300)
        {
            // The 300 milestone also sets this flag; CheckPromoAchievement sets it again at start.
            gameManager.playerDataU7.isTacticoolReceived = true;
            achivmentsManager.NewAchivment(2);
        }
        else if (gameManager.playerData.throws == 1000)
        {
            achivmentsManager.NewAchivment(3);
        }

        // The ladders below use >=, so every tier already reached is requested again on each
        // throw; for example, 250 meditation throws requests 8 and 23 every time.
        MediationThrows();
        EndlessThrows();
        TargetThrows();
        TreesThrows();
        SwitchThrows();
        // Thirty throws since the last game-over reset; the equality fires only once per streak.
        if (gameManager.playerData.rowThrows == 30)
        {
            achivmentsManager.NewAchivment(16);
        }
    }

    private void MediationThrows()
    {
        var meditationThrows = gameManager.playerData.meditationThrows;
        if (meditationThrows >= 100)
        {
            achivmentsManager.NewAchivment(8);
        }

        if (meditationThrows >= 200)
        {
            achivmentsManager.NewAchivment(23);
        }

        if (meditationThrows >= 500)
        {
            achivmentsManager.NewAchivment(24);
        }

        if (meditationThrows >= 1000)
        {
            achivmentsManager.NewAchivment(25);
        }
    }

    private void EndlessThrows()
    {
        var endleesThrows = gameManager.playerData.endleesThrows;
        if (endleesThrows >= 150)
        {
            achivmentsManager.NewAchivment(10);
        }

        if (endleesThrows >= 500)
        {
            achivmentsManager.NewAchivment(26);
        }

        if (endleesThrows >= 1000)
        {
            achivmentsManager.NewAchivment(27);
        }

        if (endleesThrows >= 5000)
        {
            achivmentsManager.NewAchivment(28);
        }
    }

    private void TargetThrows()
    {
        var targetThrows = gameManager.playerData.targetThrows;
        if (targetThrows >= 100)
        {
            achivmentsManager.NewAchivment(11);
        }

        if (targetThrows >= 300)
        {
            achivmentsManager.NewAchivment(32);
        }

        if (targetThrows >= 500)
        {
            achivmentsManager.NewAchivment(33);
        }
    }

    private void TreesThrows()
    {
        var treesThrows = gameManager.playerData.treesThrows;
        if (treesThrows >= 20)
        {
            achivmentsManager.NewAchivment(9);
        }

        if (treesThrows >= 30)
        {
            achivmentsManager.NewAchivment(38);
        }

        if (treesThrows >= 40)
        {
            achivmentsManager.NewAchivment(39);
        }

        if (treesThrows >= 50)
        {
            achivmentsManager.NewAchivment(40);
        }
    }

    /// <summary>
    /// Callers must update the coin total first; every tier at or above its threshold is requested,
    /// so 20000 coins requests 42 and 43.
    /// </summary>
    public void CheckMoney()
    {
        var allEarnedCoins = gameManager.playerDataU2.allEarnedCoins;
        if (allEarnedCoins >= 1000)
        {
            achivmentsManager.NewAchivment(42);
        }

        if (allEarnedCoins >= 10000)
        {
            achivmentsManager.NewAchivment(43);
        }

        if (allEarnedCoins >= 50000)
        {
            achivmentsManager.NewAchivment(44);
        }

        if (allEarnedCoins >= 100000)
        {
            achivmentsManager.NewAchivment(45);
        }
    }

    public void CheckLogoTap()
    {
        achivmentsManager.NewAchivment(54);
    }

    public void CheckAfterKickDroneThrust()
    {
        achivmentsManager.NewAchivment(41);
    }

    public void CheckDroneKicked()
    {
        // Same ladder pattern: 60 kicks requests 29 and 30.
        var droneKickedCount = gameManager.playerDataU2.droneKickedCount;
        if (droneKickedCount >= 10)
        {
            achivmentsManager.NewAchivment(29);
        }

        if (droneKickedCount >= 50)
        {
            achivmentsManager.NewAchivment(30);
        }

        if (droneKickedCount >= 100)
        {
            achivmentsManager.NewAchivment(31);
        }
    }

    public void CheckGoldenBag()
    {
        // Same ladder pattern: 150 bags requests 35 and 36.
        var goldenBagCount = gameManager.playerDataU2.goldenBagCount;
        if (goldenBagCount >= 25)
        {
            achivmentsManager.NewAchivment(35);
        }

        if (goldenBagCount >= 100)
        {
            achivmentsManager.NewAchivment(36);
        }

        if (goldenBagCount >= 500)
        {
            achivmentsManager.NewAchivment(37);
        }
    }

    /// <summary>
    /// Runs on every throw from CheckThrows; the tiers are half-open ranges, so only one is
    /// requested at a time, e.g. 250 objects requests only 47.
    /// </summary>
    public void SwitchThrows()
    {
        var count = gameManager.playerDataU2.raceTotalObjects;
        if (count >= 10 && count < 100)
        {
            achivmentsManager.NewAchivment(46);
        }

        if (count >= 100 && count < 500)
        {
            achivmentsManager.NewAchivment(47);
        }

        if (count >= 500 && count < 1000)
        {
            achivmentsManager.NewAchivment(48);
        }

        if (count >= 1000)
        {
            achivmentsManager.NewAchivment(49);
        }
    }

    /// <summary>
    /// Same half-open tiers as SwitchThrows: 60 weapons requests only 51, and 100 or more requests
    /// only 52.
    /// </summary>
    public void CheckSwitchWeapons()
    {
        var count = gameManager.playerDataU2.raceTotalWeapons;
        if (count >= 10 && count < 50)
        {
            achivmentsManager.NewAchivment(50);
        }

        if (count >= 50 && count < 100)
        {
            achivmentsManager.NewAchivment(51);
        }

        if (count >= 100)
        {
            achivmentsManager.NewAchivment(52);
        }
    }

    public void CheckGachaCount()
    {
        if (gameManager.playerData.gachaOpenCount >= 100) achivmentsManager.NewAchivment(53);
    }

    public void ShareAchievement()
    {
        achivmentsManager.NewAchivment(34);
    }

    /// <summary>
    /// A range of 3 or more requests 55; smaller values do nothing.
    /// </summary>
    public void CheckEndlessThrustRange(int range)
    {
        if (range >= 3)
        {
            achivmentsManager.NewAchivment(55);
        }
    }

    /// <summary>
    /// Three specific indices request their own achievements on every call, even repeats; after
    /// that, a weapon seen for the first time is recorded.
    /// </summary>
    public void CheckWeapon(int index)
    {
        if (index == 30)
        {
            achivmentsManager.NewAchivment(12);
        }
        else if (index == 28)
        {
            achivmentsManager.NewAchivment(13);
        }
        else if (index == 27)
        {
            achivmentsManager.NewAchivment(15);
        }

        // A repeated index skips both lists, so their counts track distinct weapons only.
        if (!gameManager.playerData.allWeapons.Contains(index) )
        {
            // Indices below 13 also go into the basic list; equality is checked right after the
            // add, so 14 fires when the eleventh distinct basic weapon arrives.
            if (index < 13)
            {
                gameManager.playerData.basicWeapons.Add(index);
                if (gameManager.playerData.basicWeapons.Count == 11)
                {
                    achivmentsManager.NewAchivment(14);
                }
            }

            gameManager.playerData.allWeapons.Add(index);
            // Fires when the distinct weapon count reaches one less than the shop's total, e.g. 39
            // when the shop reports 40.
            if (gameManager.playerData.allWeapons.Count == shopManager.AllWeaponsCount() - 1)
                achivmentsManager.NewAchivment(19);
        }
    }

    private IEnumerator CheckGameVisit()
    {
        // A visit counts only after ten seconds; stopping the coroutine earlier counts nothing.
        yield return wait10s;
        gameManager.playerData.gameVisit++;
        // Equality, so 17 is requested on the twentieth counted visit and on no later one.
        if (gameManager.playerData.gameVisit == 20)
        {
            achivmentsManager.NewAchivment(17);
        }
    }

    public void WinWeapon()
    {
        achivmentsManager.NewAchivment(18);
    }

    public void Rate()
    {
        achivmentsManager.NewAchivment(4);
    }

    public void FaceBook()
    {      
    }

    public void Twitter()
    {
    }

    public void Instagram()
    {
    }

    public void SetAchievment(int index)
    {
        achivmentsManager.NewAchivment(index);
    }

    /// <summary>
    /// Requests every index from 0 to count minus one, passing false as the second argument of
    /// NewAchivment.
    /// </summary>
    public void SetTestAhivments()
    {
        for (int i = 0; i < achivmentsManager.GetAchievementsCount(); i++)
        {
            achivmentsManager.NewAchivment(i, false);
        }
    }

    /// <summary>
    /// Runs at Start; exact matches on the opened-weapons count mean 3, 8 and 11 each request one
    /// tier, and counts in between request nothing.
    /// </summary>
    public void CheckAhievementWeapons()
    {
        var weaponCount = achivmentsManager.GetAchievementOpenWeaponsCount();
        if (weaponCount == 3)
        {
            achivmentsManager.NewAchivment(20);
        }
        else if (weaponCount == 8)
        {
            achivmentsManager.NewAchivment(21);
        }
        else if (weaponCount == 11)
        {
            achivmentsManager.NewAchivment(22);
        }
    }

    /// <summary>
    /// At start, a stored throw count already at or above 300 gets achievement 2 and the flag; the
    /// exact 300 check in CheckThrows cannot match that count again.
    /// </summary>
    private void CheckPromoAchievement()
    {
        var generalThrows = gameManager.playerData.throws;
        if (generalThrows >= 300)
        {
            gameManager.playerDataU7.isTacticoolReceived = true;
            achivmentsManager.NewAchivment(2);
        }
    }
}
