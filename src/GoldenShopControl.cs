/*
 * Runs the gold shop screen. Awake caches the game services that every other method uses. Init
 * refreshes the screen each time it is shown. Price labels are filled once by a coroutine that
 * waits until the store reports prices. Button handlers pass taps to the purchase, ad and
 * offerwall services, and the SetCoins and SetWeaponsPack methods grant purchases afterwards.
 * Those grant methods update the saved ownership flags, refresh the shop and the pack buttons, and
 * open the confirmation popups.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using Scripts.Utilities;

public class GoldenShopControl : MonoBehaviour {

	/// <summary>
	/// DeferredGetPrices writes the same NoAds price into all four of these labels.
	/// </summary>
	[SerializeField] Text noAds;
	[SerializeField] Text noAds2;
	[SerializeField] Text noAds3;
	[SerializeField] Text noAds4;
	[SerializeField] Text pack1;
	[SerializeField] Text pack2;
	[SerializeField] Text pack3;
	[SerializeField] Text pack4;
	[SerializeField] Text pack5;
	[SerializeField] Text pack6;
	[SerializeField] Text pack7;
	[SerializeField] Text pack8;
	[SerializeField] Text pack9;
	[SerializeField] Text pack10;
	[SerializeField] Text coinsPack1;
	[SerializeField] Text pack11;
	[SerializeField] Text pack12;
	[SerializeField] Text coinsPack3;
	[SerializeField] Text pack13;
	[SerializeField] Text coinsPack4;
	[SerializeField] Text pack14;
	/// <summary>
	/// These popups are opened by SetActive with a screen fade, and closed by the "exit" animator
	/// trigger in the matching ButtonXOk handler.
	/// </summary>
	[SerializeField] GameObject popupEarnedGold;
	[SerializeField] GameObject popupBuyGold;
	[SerializeField] GameObject popupComplete;
	/// <summary>
	/// Each pack has a Button and an Okay object. InitPacksButtons activates exactly one of them,
	/// based on the pack's saved ownership flag.
	/// </summary>
	[SerializeField] GameObject weaponsPack1Button;
	[SerializeField] GameObject weaponsPack2Button;
	[SerializeField] GameObject weaponsPack3Button;
	[SerializeField] GameObject weaponsPack4Button;
	[SerializeField] GameObject weaponsPack5Button;
	[SerializeField] GameObject weaponsPack6Button;
	[SerializeField] GameObject weaponsPack7Button;
	[SerializeField] GameObject weaponsPack8Button;
	[SerializeField] GameObject weaponsPack9Button;
	[SerializeField] GameObject weaponsPack10Button;
	[SerializeField] GameObject coinsPack1Button;
	[SerializeField] GameObject weaponsPack11Button;
	[SerializeField] GameObject weaponsPack12Button;
	[SerializeField] GameObject coinsPack3Button;
	[SerializeField] GameObject weaponsPack13Button;
	[SerializeField] GameObject coinsPack4Button;
	[SerializeField] GameObject weaponsPack14Button;
	[SerializeField] GameObject weaponsPack1Okay;
	[SerializeField] GameObject weaponsPack2Okay;
	[SerializeField] GameObject weaponsPack3Okay;
	[SerializeField] GameObject weaponsPack4Okay;
	[SerializeField] GameObject weaponsPack5Okay;
	[SerializeField] GameObject weaponsPack6Okay;
	[SerializeField] GameObject weaponsPack7Okay;
	[SerializeField] GameObject weaponsPack8Okay;
	[SerializeField] GameObject weaponsPack9Okay;
	[SerializeField] GameObject weaponsPack10Okay;
	[SerializeField] GameObject coinsPack1Okay;
	[SerializeField] GameObject weaponsPack11Okay;
	[SerializeField] GameObject weaponsPack12Okay;
	[SerializeField] GameObject weaponsPack13Okay;
	[SerializeField] GameObject coinsPack3Okay;
	[SerializeField] GameObject weaponsPack14Okay;
	[SerializeField] GameObject coinsPack4Okay;
	[SerializeField] GameObject buttonGetCoinsRewardGo;
	[SerializeField] GameObject buttonGetCoinsOfferwallGo;
	[SerializeField] Text earnedGold;
	[SerializeField] Text buyGold;
	[SerializeField] Text coinsRewardText;
	[SerializeField] Button buttonGetCoinsReward;
	[SerializeField] Button buttonGetCoinsOfferwall;
	[SerializeField] Button joinClubButton;

	private GameManager gameManager;
	private IAPManager iapManager;
	private ShopManager shopManager;
	private GuiManager guiManager;
	private SubscriptionControl subscriptionControl;
	private SpecialOfferManager specialOfferManager;

	/// <summary>
	/// Non-null only while the price wait is running. Together with priceGot, it stops
	/// GetLocalizedPrice from starting a second wait.
	/// </summary>
	private Coroutine deferredGetPricesCoroutine;
	/// <summary>
	/// The amount the rewarded video pays, 100 or 200, set by CalcCoinsReward and shown in
	/// coinsRewardText.
	/// </summary>
	private int coinsReward;
	/// <summary>
	/// Set once every price label has been filled. Nothing in this class sets it back, so prices
	/// are fetched once per component lifetime.
	/// </summary>
	private bool priceGot;

	/// <summary>
	/// Reads and writes straight through to GameManager's saved player data, so the total is not
	/// held in this component.
	/// </summary>
	public int OfferwallTotalCoins {
		get {
			return gameManager.playerDataU7.offerwallTotalCoins;
		}
		set {
			gameManager.playerDataU7.offerwallTotalCoins = value;
		}
	}

	/// <summary>
	/// Every handler assumes these references are set. The weapon grant paths still re-fetch
	/// shopManager if it is null.
	/// </summary>
	void Awake () {
		gameManager = ServiceProvider.GameManager;
		iapManager = ServiceProvider.IAPManager;
		shopManager = ServiceProvider.ShopManager;
		guiManager = ServiceProvider.GuiManager;
		specialOfferManager = ServiceProvider.SpecialOfferManager;
		subscriptionControl = ServiceProvider.SubscriptionControl;
	}

	/// <summary>
	/// Init is meant to be called each time the shop is shown. It shows exactly one of the
	/// offerwall and rewarded-video buttons, chosen by NeedShowOfferwall. It makes each button
	/// interactable only if its source is ready right now.
	/// </summary>
	public void Init () {
		GetLocalizedPrice();
		CalcCoinsReward();
		buttonGetCoinsOfferwallGo.SetActive(gameManager.NeedShowOfferwall);
		buttonGetCoinsRewardGo.SetActive(!gameManager.NeedShowOfferwall);
	    joinClubButton.interactable = !gameManager.PremiumActivated;
		if (gameManager.IsOfferwallAvailable()) {
			SetButtonGetCoinsOfferwallInteractable();
		} else {
			SetButtonGetCoinsOfferwallInteractable(false);
		}
		if (gameManager.IsRewardedVideoLoaded()) {
			SetButtonGetCoinsRewardInteractable();
		} else {
			SetButtonGetCoinsRewardInteractable(false);
		}
	}

	/// <summary>
	/// Safe to call repeatedly: it returns at once if the prices are already filled or the wait is
	/// already running.
	/// </summary>
	public void GetLocalizedPrice () {
		if (priceGot || deferredGetPricesCoroutine != null) {
			return;
		}
		deferredGetPricesCoroutine = StartCoroutine(DeferredGetPrices());
	}

	/// <summary>
	/// Checks once per frame with no limit on attempts. Until prices become available, the labels
	/// keep whatever text the scene gave them.
	/// </summary>
	private IEnumerator DeferredGetPrices () {
		while (!iapManager.IsPriceAvailable()) {
			yield return null;
		}
		pack1.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack1, true);
		pack2.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack2, true);
		pack3.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack3, true);
		pack4.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack4, true);
		pack5.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack5, true);
		pack6.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack6, true);
		pack7.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack7, true);
		pack8.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack8, true);
		pack9.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack9, true);
		pack10.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack10, true);
		pack11.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack11, true);
		pack12.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack12, true);
		pack13.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack13, true);
		pack14.text = iapManager.GetLocalizedPrice(Purchase.WeaponsPack14, true);
		coinsPack1.text = iapManager.GetLocalizedPrice(Purchase.Coins1, true);
		coinsPack3.text = iapManager.GetLocalizedPrice(Purchase.Coins3, true);
		coinsPack4.text = iapManager.GetLocalizedPrice(Purchase.Coins4, true);
		noAds.text = iapManager.GetLocalizedPrice(Purchase.NoAds, true);
		noAds2.text = iapManager.GetLocalizedPrice(Purchase.NoAds, true);
		noAds3.text = iapManager.GetLocalizedPrice(Purchase.NoAds, true);
		noAds4.text = iapManager.GetLocalizedPrice(Purchase.NoAds, true);
		// The flag and handle are updated only after every label is filled, so a GetLocalizedPrice
		// call during the wait does nothing.
		priceGot = true;
		deferredGetPricesCoroutine = null;
	}

	/// <summary>
	/// Weapon grants pass true and coin grants pass false. What the flag changes is decided inside
	/// ShopManager.
	/// </summary>
	void InitShop (bool isOnSelected) {
		shopManager.NeedInitShop(isOnSelected);
	}

	/// <summary>
	/// Ownership flags are spread over playerData, playerDataU1, U3, U4 and U5. Each Button/Okay
	/// pair reads the same flag, negated for the button. For example, an owned pack 8 hides
	/// weaponsPack8Button and shows weaponsPack8Okay.
	/// </summary>
	public void InitPacksButtons () {
		weaponsPack1Button.SetActive(!gameManager.playerData.weaponsPack1);
		weaponsPack1Okay.SetActive(gameManager.playerData.weaponsPack1);
		weaponsPack2Button.SetActive(!gameManager.playerData.weaponsPack2);
		weaponsPack2Okay.SetActive(gameManager.playerData.weaponsPack2);
		weaponsPack3Button.SetActive(!gameManager.playerData.weaponsPack3);
		weaponsPack3Okay.SetActive(gameManager.playerData.weaponsPack3);
		weaponsPack4Button.SetActive(!gameManager.playerData.weaponsPack4);
		weaponsPack4Okay.SetActive(gameManager.playerData.weaponsPack4);
		weaponsPack5Button.SetActive(!gameManager.playerData.weaponsPack5);
		weaponsPack5Okay.SetActive(gameManager.playerData.weaponsPack5);
		weaponsPack6Button.SetActive(!gameManager.playerData.weaponsPack6);
		weaponsPack6Okay.SetActive(gameManager.playerData.weaponsPack6);
		weaponsPack7Button.SetActive(!gameManager.playerDataU1.weaponsPack7);
		weaponsPack7Okay.SetActive(gameManager.playerDataU1.weaponsPack7);
		weaponsPack8Button.SetActive(!gameManager.playerDataU3.weaponsPack8);
		weaponsPack8Okay.SetActive(gameManager.playerDataU3.weaponsPack8);
		weaponsPack9Button.SetActive(!gameManager.playerDataU4.weaponsPack9);
		weaponsPack9Okay.SetActive(gameManager.playerDataU4.weaponsPack9);
		weaponsPack10Button.SetActive(!gameManager.playerDataU1.weaponsPack10);
		weaponsPack10Okay.SetActive(gameManager.playerDataU1.weaponsPack10);
		weaponsPack11Button.SetActive(!gameManager.playerDataU1.weaponsPack11);
		weaponsPack11Okay.SetActive(gameManager.playerDataU1.weaponsPack11);
		weaponsPack12Button.SetActive(!gameManager.playerDataU1.weaponsPack12);
		weaponsPack12Okay.SetActive(gameManager.playerDataU1.weaponsPack12);
		weaponsPack13Button.SetActive(!gameManager.playerDataU1.weaponsPack13);
		weaponsPack13Okay.SetActive(gameManager.playerDataU1.weaponsPack13);
		weaponsPack14Button.SetActive(!gameManager.playerDataU5.weaponsPack14);
		weaponsPack14Okay.SetActive(gameManager.playerDataU5.weaponsPack14);
		coinsPack1Button.SetActive(!gameManager.playerDataU1.coinsPack1);
		coinsPack1Okay.SetActive(gameManager.playerDataU1.coinsPack1);
		coinsPack3Button.SetActive(!gameManager.playerDataU1.coinsPack3);
		coinsPack3Okay.SetActive(gameManager.playerDataU1.coinsPack3);
		coinsPack4Button.SetActive(!gameManager.playerDataU5.coinsPack4);
		coinsPack4Okay.SetActive(gameManager.playerDataU5.coinsPack4);
	}

	public void GetCoinsButtonOfferwall() {
		SoundManager.Play("guiTap");
		gameManager.ShowOfferwall();
	}

	public void GetCoinsButtonReward() {
		// When the video limit is hit, the method shows the cooldown notice and returns before the
		// tap sound and the ad.
		if (!gameManager.CheckVideoLimit()) {
			guiManager.SetWatchingVideoCD();
			return;
		}
		SoundManager.Play("guiTap");
		// Coins are granted only from the completion callback, not when the ad starts.
		gameManager.ShowRewardedVideo(() => {GetCoinsReward();}, "CoinsVideo");
	}

	public void SetButtonGetCoinsRewardInteractable(bool value = true) {
		buttonGetCoinsReward.interactable = value;
	}

	public void SetButtonGetCoinsOfferwallInteractable(bool value = true) {
		buttonGetCoinsOfferwall.interactable = value;
	}

	/// <summary>
	/// Starts the purchase only. Nothing in this class grants a NoAds purchase.
	/// </summary>
	public void ButtonNoAds () {
		SoundManager.Play("guiTap");
		iapManager.PurchaseNoAds();
	}

	/// <summary>
	/// The index goes to IAPManager unchanged. The coins themselves are added by SetCoins1 to
	/// SetCoins4.
	/// </summary>
	public void ButtonGetCoinsPack (int index) {
		SoundManager.Play("guiTap");
		iapManager.PurchaseCoins(index);
	}

	public void ButtonEarnedGoldOk () {
		SoundManager.Play("guiTap");
		guiManager.FadeScreen(false);
		popupEarnedGold.GetComponent<Animator>().SetTrigger("exit");
	}

	public void ButtonBuyGoldOk () {
		SoundManager.Play("guiTap");
		guiManager.FadeScreen(false);
		popupBuyGold.GetComponent<Animator>().SetTrigger("exit");
	}

	public void ButtonBuyComplete () {
		SoundManager.Play("guiTap");
		guiManager.FadeScreen(false);
		popupComplete.GetComponent<Animator>().SetTrigger("exit");
	}

	/// <summary>
	/// The interval uses local DateTime.Now. For example, a last claim 13 hours ago gives 200. A
	/// claim 5 hours ago, or exactly 12, gives 100 because the comparison is strict.
	/// </summary>
	void CalcCoinsReward() {
		TimeSpan interval = DateTime.Now - gameManager.playerData.lastShopGetCoins;
		coinsReward = 100;
		if (interval.TotalHours > 12) {
			coinsReward = 200;
		}
		coinsRewardText.text = String.Format("{0}", coinsReward);
	}

	public void GetCoinsReward () {
		// Recalculates first so the payout reflects the current time, not the value computed when
		// the shop was opened.
		CalcCoinsReward();
		gameManager.SetMoney(coinsReward);
		// The timestamp is reset after paying, so the next claim within 12 hours pays 100.
		gameManager.playerData.lastShopGetCoins = DateTime.Now;
		InitShop(false);
		earnedGold.text = String.Format("{0} {1}", coinsReward, LocalizationManager.Instance.GetTextByKey("p_coins"));
		// If the popup is already open, only its text changes. This avoids a second fade over the
		// screen.
		if (!popupEarnedGold.activeInHierarchy) {
			guiManager.FadeScreen();
			popupEarnedGold.SetActive(true);
		}
		// Runs again after the timestamp reset, so the label shows the next reward. Since the
		// interval is now near zero, that is 100.
		CalcCoinsReward();
	}

	/// <summary>
	/// Does nothing for zero or negative amounts, or while playerData.swipeTutor is set. Unlike the
	/// video reward, it does not touch lastShopGetCoins.
	/// </summary>
	public void GetOfferwallRewards (int coins) {
		if (coins <= 0 || gameManager.playerData.swipeTutor) {
			return;
		}
		gameManager.SetMoney(coins);
		InitShop(false);
		earnedGold.text = String.Format("{0} {1}", coins, LocalizationManager.Instance.GetTextByKey("p_coins"));
		if (!popupEarnedGold.activeInHierarchy) {
			guiManager.FadeScreen();
			popupEarnedGold.SetActive(true);
		}
	}

	/// <summary>
	/// The fixed amounts are 25000 for SetCoins1, 5000 for SetCoins2, 50000 for SetCoins3 and
	/// 100000 for SetCoins4. The method number does not follow the amount order.
	/// </summary>
	public void SetCoins1 () {
		gameManager.SetPurchasedCoins(25000);
		FinishSetCoins(25000);
	}

	public void SetCoins2 () {
		gameManager.SetPurchasedCoins(5000);
		FinishSetCoins(5000);
	}

	public void SetCoins3 () {
		gameManager.SetPurchasedCoins(50000);
		FinishSetCoins(50000);
	}

	public void SetCoins4 () {
		gameManager.SetPurchasedCoins(100000);
		FinishSetCoins(100000);
	}

	/// <summary>
	/// The coins are already added by the caller, so swipeTutor only suppresses the popup, not the
	/// grant.
	/// </summary>
	void FinishSetCoins (int coins) {
		InitShop(false);
		if (!gameManager.playerData.swipeTutor) {
			SetPopupBuyGold(coins);
		}
	}

	/// <summary>
	/// The text is set before the early return, so an open popup still shows the latest amount.
	/// </summary>
	void SetPopupBuyGold(int coins) {
		buyGold.text = String.Format("{0} {1}", coins, LocalizationManager.Instance.GetTextByKey("p_coins"));
		if (popupBuyGold.activeInHierarchy) {
			return;
		}
		guiManager.FadeScreen();
		popupBuyGold.SetActive(true);
	}

	/// <summary>
	/// Only starts the purchase. Ownership is granted by the matching SetWeaponsPack method.
	/// </summary>
	public void ButtonGetWeaponsPack (int index) {
		SoundManager.Play("guiTap");
		iapManager.PurchaseWeaponsPack(index);
	}

	/// <summary>
	/// Each numbered SetWeaponsPack method lists the weapon indexes it unlocks and sets its saved
	/// flag before FinishSetWeaponsPack. It then sends an analytics event with the pack number.
	/// needMessage false skips the popup, the shop notification and the promo.
	/// </summary>
	public void SetWeaponsPack1 (bool needMessage = true) {
		var indexes = new[] {
			5, 12, 1, 4, 24, 8
		};
		gameManager.playerData.weaponsPack1 = true;
		FinishSetWeaponsPack(indexes, needMessage);
		FirebaseAnalyticsControl.Instance.WeaponPackEvent(1);
	}

	public void SetWeaponsPack2 (bool needMessage = true) {
		var indexes = new[] {
			19, 21, 23, 13, 16, 20, 14, 22, 18, 15, 17
		};
		gameManager.playerData.weaponsPack2 = true;
		FinishSetWeaponsPack(indexes, needMessage);
		FirebaseAnalyticsControl.Instance.WeaponPackEvent(2);
	}

	public void SetWeaponsPack3 (bool needMessage = true) {
		var indexes = new[] {
			26, 29, 10, 27
		};
		gameManager.playerData.weaponsPack3 = true;
		FinishSetWeaponsPack(indexes, needMessage);
		FirebaseAnalyticsControl.Instance.WeaponPackEvent(3);
	}

	public void SetWeaponsPack4 (bool needMessage = true) {
		var indexes = new[] {
			32, 9, 6, 30, 2
		};
		gameManager.playerData.weaponsPack4 = true;
		FinishSetWeaponsPack(indexes, needMessage);
		FirebaseAnalyticsControl.Instance.WeaponPackEvent(4);
	}

	public void SetWeaponsPack5 (bool needMessage = true) {
		var indexes = new[] {
			33, 34, 28, 31, 11, 7, 35
		};
		gameManager.playerData.weaponsPack5 = true;
		FinishSetWeaponsPack(indexes, needMessage);
		FirebaseAnalyticsControl.Instance.WeaponPackEvent(5);
	}

	public void SetWeaponsPack6 (bool needMessage = true) {
		var indexes = new[] {
			25, 36, 37, 38
		};
		gameManager.playerData.weaponsPack6 = true;
		FinishSetWeaponsPack(indexes, needMessage);
		FirebaseAnalyticsControl.Instance.WeaponPackEvent(6);
	}

	public void SetWeaponsPack7 (bool needMessage = true) {
		var indexes = new[] {
			39, 40, 41, 42
		};
		gameManager.playerDataU1.weaponsPack7 = true;
		FinishSetWeaponsPack(indexes, needMessage);
		FirebaseAnalyticsControl.Instance.WeaponPackEvent(7);
	}

	public void SetWeaponsPack8 (bool needMessage = true) {
		var indexes = new[] {
			43, 44, 45, 46, 47
		};
		gameManager.playerDataU3.weaponsPack8 = true;
		FinishSetWeaponsPack(indexes, needMessage);
		FirebaseAnalyticsControl.Instance.WeaponPackEvent(8);
	}

	public void SetWeaponsPack9 (bool needMessage = true) {
		var indexes = new[] {
			51, 52, 53, 54, 55, 56, 57, 58, 59
		};
		gameManager.playerDataU4.weaponsPack9 = true;
		FinishSetWeaponsPack(indexes, needMessage);
		FirebaseAnalyticsControl.Instance.WeaponPackEvent(9);
	}

	public void SetWeaponsPack10 (bool needMessage = true) {
		var indexes = new[] {
			78, 79, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89
		};
		gameManager.playerDataU1.weaponsPack10 = true;
		FinishSetWeaponsPack(indexes, needMessage);
		FirebaseAnalyticsControl.Instance.WeaponPackEvent(10);
	}

	public void SetWeaponsPack11 (bool needMessage = true) {
		var indexes = new[] {
			66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77
		};
		gameManager.playerDataU1.weaponsPack11 = true;
		FinishSetWeaponsPack(indexes, needMessage);
		FirebaseAnalyticsControl.Instance.WeaponPackEvent(11);
	}

	public void SetWeaponsPack12 (bool needMessage = true) {
		var indexes = new[] {
			90, 91, 92, 93, 94, 95, 96, 97, 98, 99, 100, 101
		};
		gameManager.playerDataU1.weaponsPack12 = true;
		FinishSetWeaponsPack(indexes, needMessage);
		FirebaseAnalyticsControl.Instance.WeaponPackEvent(12);
	}

	/// <summary>
	/// Pack 13 unlocks every weapon through GetAllWeapons instead of an index list. It runs its own
	/// sequence rather than FinishSetWeaponsPack.
	/// </summary>
	public void SetWeaponsPack13 (bool needMessage = true) {
		if (shopManager == null) {
			shopManager = ServiceProvider.ShopManager;
		}
		shopManager.GetAllWeapons();
		InitShop(true);
		// The flag is set before InitPacksButtons below, so the pack 13 tick appears. Unlike
		// FinishSetWeaponsPack, this path never calls WeaponsShopButtonNotify.
		gameManager.playerDataU1.weaponsPack13 = true;
		if (needMessage && !gameManager.playerData.swipeTutor) {
			SetPopupBuyComplete();
			specialOfferManager.SetPromo();
		}
		InitPacksButtons();
		FirebaseAnalyticsControl.Instance.WeaponPackEvent(13);
	}

	public void SetWeaponsPack14 (bool needMessage = true) {
		// These indexes are not contiguous. The order is passed unchanged to
		// ShopManager.GetWeaponsPack.
		var indexes = new[] {
			48, 49, 50, 115, 116, 117, 118, 119, 120, 121, 122, 123, 124
		};
		gameManager.playerDataU5.weaponsPack14 = true;
		FinishSetWeaponsPack(indexes, needMessage);
		FirebaseAnalyticsControl.Instance.WeaponPackEvent(14);
	}

    /// <summary>
    /// Pack 15's indexes are the first six of pack 11's. Its flag lives in playerDataU5, and
    /// InitPacksButtons has no button pair for it.
    /// </summary>
    public void SetWeaponsPack15(bool needMessage = true) {
	    var indexes = new[] {
            66, 67, 68, 69, 70, 71
        };
	    gameManager.playerDataU5.weaponsPack15 = true;
	    FinishSetWeaponsPack(indexes, needMessage);
	    FirebaseAnalyticsControl.Instance.WeaponPackEvent(15);
    }

    public void SetWeaponsPack16(bool needMessage = true) {
	    var indexes = new[] {
		    39, 40, 72, 75, 76, 97
	    };
	    // This flag lives in playerDataU10, which InitPacksButtons does not read.
	    gameManager.playerDataU10.weaponsPack16 = true;
	    FinishSetWeaponsPack(indexes, needMessage);
	    FirebaseAnalyticsControl.Instance.WeaponPackEvent(16);
    }
    
	/// <summary>
	/// Callers must set their ownership flag before calling, because InitPacksButtons here reads it
	/// to switch that pack's button to its tick. The order is: grant the weapons, refresh the shop,
	/// update the pack buttons, then show the optional messages.
	/// </summary>
	void FinishSetWeaponsPack (int[] indexes, bool needMessage) {
		if (shopManager == null) {
			shopManager = ServiceProvider.ShopManager;
		}
		shopManager.GetWeaponsPack(indexes);
		InitShop(true);
		InitPacksButtons();
		// During swipeTutor, or when the caller passes needMessage false, weapons are still
		// granted but no popup or promo appears.
		if (needMessage && !gameManager.playerData.swipeTutor) {
			SetPopupBuyComplete();
			shopManager.WeaponsShopButtonNotify();
			specialOfferManager.SetPromo();
		}
	}

	/// <summary>
	/// The guard stops a second fade when the popup is already open.
	/// </summary>
	public void SetPopupBuyComplete () {
		if (popupComplete.activeInHierarchy) {
			return;
		}
		guiManager.FadeScreen();
		popupComplete.SetActive(true);
	}
}
