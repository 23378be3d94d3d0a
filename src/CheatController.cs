/*
 * Hidden debug console. Ten pointer presses on this object show the cheat input, and text
 * submitted through OnEndEdit is compared, ignoring case, with codes stored in a CheatsData asset.
 * The admin key only unlocks the session and leaves the input open. Any other submission hides the
 * input and, once the session is unlocked, runs the one matching action on the managers fetched
 * from ServiceProvider in Awake. A code that matches nothing only hides the input.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Serialization;
using Scripts.Utilities;
using UnityEngine.EventSystems;

public class CheatController : MonoBehaviour, IPointerDownHandler
{
    [SerializeField] private GameObject cheatGo;

    [SerializeField] private CheatsData data;

    private GuiManager guiManager;
    private ShopManager shopManager;
    private GameManager gameManager;
    private GoldenShopControl goldenShopControl;
    private WeaponsPackRemoteHandler weaponsPackRemoteHandler;

    /// <summary>
    /// Counts presses since the last enable or since the panel was last shown; both reset it.
    /// </summary>
    int clickCount = 0;
    /// <summary>
    /// Once the admin key is entered this stays true for the life of the component; nothing here
    /// clears it.
    /// </summary>
    bool isAdmin = false;

    private void Awake()
    {
        guiManager = ServiceProvider.GuiManager;
        shopManager = ServiceProvider.ShopManager;
        gameManager = ServiceProvider.GameManager;
        goldenShopControl = ServiceProvider.GoldenShopControl;
        weaponsPackRemoteHandler = ServiceProvider.WeaponsPackRemoteHandler;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        clickCount++;
        // On the tenth press the count goes back to zero, so another ten presses are needed to
        // show the panel again.
        if(clickCount == 10) {
            clickCount = 0;
            cheatGo.SetActive(true);
        }
    }

    private void OnEnable() {
        clickCount = 0;
    }

    public void OnEndEdit(string code)
    {
        // This check comes before hiding, so the admin key keeps the panel visible for the next
        // code.
        if ( string.Equals(code, data.adminKey, System.StringComparison.OrdinalIgnoreCase) ) {
            isAdmin = true;
            return;
        }

        cheatGo.SetActive(false);

        // Before the admin key has been entered, every other code only closes the panel.
        if (!isAdmin)
            return;

        // The chain stops at the first equal code, so if two fields in the asset hold the same
        // text, only the earlier branch runs.
        if ( string.Equals(code, data.resetCode, System.StringComparison.OrdinalIgnoreCase) ) {
            guiManager.ResetSave();
        }
        else if ( string.Equals(code, data.allKnivesCode, System.StringComparison.OrdinalIgnoreCase) ) {
            shopManager.GetAllWeapons();
        }
        else if ( string.Equals(code, data.allAdsKnivesCode, System.StringComparison.OrdinalIgnoreCase) ) {
            shopManager.GetVideoCostWeapons();
        }
        else if ( string.Equals(code, data.allDonateKnivesCode, System.StringComparison.OrdinalIgnoreCase) ) {
            shopManager.GetUSDCostWeapons();
        }
        else if ( string.Equals(code, data.moneyCode, System.StringComparison.OrdinalIgnoreCase) ) {
            gameManager.SetMoney(500000);
        }
        else if ( string.Equals(code, data.disableAdsCode, System.StringComparison.OrdinalIgnoreCase) ) {
            gameManager.NoAdsPurchased();
        }
        else if ( string.Equals(code, data.enableAdsCode, System.StringComparison.OrdinalIgnoreCase) ) {
            gameManager.playerData.noAds = false;
        }
        else if ( string.Equals(code, data.lockAllKnivesCode, System.StringComparison.OrdinalIgnoreCase) ) {
            shopManager.LockAllWeapons();
        }
        else if ( string.Equals(code, data.showFpsCode, System.StringComparison.OrdinalIgnoreCase) ) {
            guiManager.ShowFps();
        }
        else if ( string.Equals(code, data.showComplexityCode, System.StringComparison.OrdinalIgnoreCase) ) {
            guiManager.ShowComplexity();
        }
        else if ( string.Equals(code, data.allAchievements, System.StringComparison.OrdinalIgnoreCase) ) {
            Singleton<AchivmentsControl>.Instance.SetTestAhivments();
        }
        else if ( string.Equals(code, data.showAllKnivesPacks, System.StringComparison.OrdinalIgnoreCase) ) {
            weaponsPackRemoteHandler.EnableAllPacks();
        }
        else if ( string.Equals(code, data.skipFightInvites, System.StringComparison.OrdinalIgnoreCase) ) {
            gameManager.ActivateFightMode();
        }
        else if ( string.Equals(code, data.addBoomRockets, System.StringComparison.OrdinalIgnoreCase) ) {
            // Sets the rocket stock to exactly four, the value RocketsControl reads as
            // RocketCount.
            gameManager.playerDataU7.boomRocketsCount = 4;
        }
        else if ( string.Equals(code, data.addBoomAttempts, System.StringComparison.OrdinalIgnoreCase) ) {
            gameManager.playerDataU7.attemptsPower = true;
        }
        else if ( string.Equals(code, data.setRaceFinalKnife, System.StringComparison.OrdinalIgnoreCase) ) {
            // Points the race index at the last weapon: with 40 weapons it becomes 39.
            gameManager.playerDataU2.raceWeaponsIndex = gameManager.GetAllWeaponsCount() - 1;
        }
        else if ( string.Equals(code, data.skipGachaTime, System.StringComparison.OrdinalIgnoreCase) ) {
            // Moves the stored last spin thirty minutes into the past, so each use brings the next
            // spin thirty minutes closer.
            gameManager.playerData.lastGachaSpinDate = gameManager.playerData.lastGachaSpinDate.AddMinutes(-30);
        } 
        else if ( string.Equals(code, data.achievementsKnives, System.StringComparison.OrdinalIgnoreCase) ) {
            shopManager.GetAchievementPack();
        }
        else if ( string.Equals(code, data.dailyPrizeKnives, System.StringComparison.OrdinalIgnoreCase) ) {
            shopManager.GetDailyPrizePack();
        }
        else if ( string.Equals(code, data.disableQuestsSkipAds, System.StringComparison.OrdinalIgnoreCase) ) {
            Singleton<DailyQuestsControl>.Instance.DisableSkipAds();
        }
        else if ( string.Equals(code, data.hideGui, System.StringComparison.OrdinalIgnoreCase) ) {
            guiManager.HideGui();
        }
    }
}
