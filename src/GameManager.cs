/*
 * Runs the knife-throwing game loop from one MonoBehaviour. Awake subscribes to EventManager
 * events, and gameState then moves between Menu, GamePlay and GameOver. Knife events (swipe, turn,
 * thrust, target hit, game over) drive the scoring for each of the Endless, Meditation, Trees,
 * Target, Race, Fight and Boom modes. Property setters push the resulting counters straight to the
 * GUI and counter widgets. Progress lives in the PlayerData objects loaded in Awake and written
 * back by SavePlayerData, which runs on menu, mode switch, throttled autosave and focus loss. The
 * same class also gates tutorials, interstitial and rewarded ads, subscription pop-ups and a
 * two-player endless mode driven by lobby messages.
 */
using com.adjust.sdk;
using Firebase.RemoteConfig;
using Scripts.Network;
using Assets.Scripts.Tools;
using Scripts.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using NetworkMessages = Scripts.Network.NetworkMessages;
using WaitForSeconds = UnityEngine.WaitForSeconds;

/// <summary>
/// Most members read playerData or one of the playerDataU objects without null checks, so they rely
/// on LoadPlayerData having already run in Awake.
/// </summary>
public class GameManager : MonoBehaviour {

	[HideInInspector]
	public GameState gameState = GameState.Menu;

	[SerializeField]
	private Transform[] weapons;

	[SerializeField]
	private Sprite[] goodSmiles, badSmiles, veryBadSmiles;

	[SerializeField]
	private int treesReviveAvailableHeight, shareNewRecordReward, minComplexitySticks, maxComplexitySticks,
		onFocusDailyPrizeTime;

	[SerializeField]
	private float idleTutorPause, treesAdaptiveRatio, raceAdaptiveRatio, boomAdaptiveRatio, dailyQuestAutoOpenTime;

	[SerializeField]
	private Material goldMaterial, standartMaterial, unlitMaterial;

	[SerializeField]
	private ZenComboCounterBarControl zenComboCounterBarControl;

	[SerializeField]
	private EndlessPrizeCounterControl endlessPrizeCounterControl;

	[SerializeField]
	private TargetChestCounterControl targetChestCounterControl;

	[SerializeField]
	private RacLivesCounterControl racLivesCounterControl;

	[SerializeField]
	private FightPositionCounter fightPositionCounter;

	[SerializeField]
	private BoomAttemptCounter boomAttemptCounter;

	[SerializeField]
	private GoldenRushControl goldenRushControl;

	[SerializeField]
	private PointsControl pointsControl;

	[SerializeField]
	private RaceSaveKnifeControl raceSaveKnifeControl;

	[SerializeField]
	private DroneControl droneControl;

	[SerializeField]
	private GameObject clickDetector;

	/// <summary>
	/// curWeapon is the active local weapon. mpWeapon is the opponent's copy, instantiated in
	/// OnStartGame.
	/// </summary>
	private Transform curWeapon, mpWeapon;

	private Rigidbody curWeaponRig;
	private Renderer curWeaponRender;
	private GameObject curGoldenRushParticlesGo;
	private KnifeControl curWeaponKnifecontrol, mpKnifeControl;

	/// <summary>
	/// After each ChangeWeapon this list holds only the new weapon's main renderer;
	/// SetCurWeaponMaterial swaps materials on its entries for golden rush.
	/// </summary>
	private List<Renderer> curWeaponSwapedRenderers;

	/// <summary>
	/// localWeaponId keeps the network player id passed to OnConnected, and incoming messages are
	/// compared with it to tell the local knife from the remote one. curWeaponId is the weapon
	/// index chosen outside Race gameplay.
	/// </summary>
	private int curWeaponIndex, localWeaponId, curWeaponId;

	private GuiManager guiManager;
	private Generator generator;
	private ShopManager shopManager;
	private AchivmentsManager achivmentsManager;
	private AdsManager adsManager;
	private CameraControl cameraControl;
	private ParticlesManager particlesManager;
	private SoundController soundController;
	private ScreenShooter screenShooter;
	private RecordShootCameraControl recordShootCameraControl;
	private GoldenShopControl goldenShopControl;
	private GachaControl gachaControl;
	private FirebaseStorageControl firebaseStorageControl;
	private LobbyController lobbyController;
	private SubscriptionControl subscriptionControl;
	private BotsManager botsManager;
	private FightGeneration fightGeneration;
	private BoomGeneration boomGeneration;
	private LanguageManager languageManager;
	private RewardWindow rewardWindow;
	private IAPManager iAPManager;

	[HideInInspector]
	public PlayerData playerData;
	[HideInInspector]
	public PlayerDataU1 playerDataU1;
	[HideInInspector]
	public PlayerDataU2 playerDataU2;
	[HideInInspector]
	public PlayerDataU3 playerDataU3;
	[HideInInspector]
	public PlayerDataU4 playerDataU4;
	[HideInInspector]
	public PlayerDataU5 playerDataU5;
	[HideInInspector]
	public PlayerDataU6 playerDataU6;
	[HideInInspector]
	public PlayerDataU7 playerDataU7;
	[HideInInspector]
	public PlayerDataU8 playerDataU8;
	[HideInInspector]
	public PlayerDataU9 playerDataU9;
	[HideInInspector]
	public PlayerDataU10 playerDataU10;
	[HideInInspector]
	public SubscriptionTrackInfo subscriptionTrackInfo;
	[HideInInspector]
	public DailyQuestsSaveData dailyQuestsSaveData;
	[HideInInspector]
	public PlayerComplexity playerComplexity;

	/// <summary>
	/// LoadPlayerData tries JSON first and falls back to binary only for save1. SavePlayerData
	/// writes only JSON, so a save1 read from the binary file is written back as JSON on the next
	/// save.
	/// </summary>
	private DataManager dataManagerJson, dataManagerBin;
	private string playerDataPath;

	/// <summary>
	/// These instances are shared by several coroutines. waitIdleTutor is only built in Start,
	/// because it depends on the serialized idleTutorPause.
	/// </summary>
	private WaitForSeconds
		wait4s = new WaitForSeconds(4),
		wait3s = new WaitForSeconds(3),
		wait2s = new WaitForSeconds(2),
		wait1s = new WaitForSeconds(1),
		wait05s = new WaitForSeconds(.5f),
		waitIdleTutor;

	/// <summary>
	/// The handles are kept so the Stop helpers can cancel a running coroutine. Only
	/// continueBoomCoroutine is set back to null, and GameOver reads that null to know that no Boom
	/// continuation is pending.
	/// </summary>
	private Coroutine comboCoroutine, idleTutorCoroutine, antiBugCoroutine, comboBarsCoroutine, setPointsCoroutine,
		changeKnifeCoroutine, continueBoomCoroutine;

	/// <summary>
	/// These hold the knife pose at the last Trees stick; ReviveReward puts the knife back there.
	/// </summary>
	private Vector3 lastKnifePos;
	private Quaternion lastKnifeRot;

	public DateTime LastFocusTime {
		get;
		private set;
	}

	/// <summary>
	/// unlimitedGr freezes the golden rush countdown and makes GameOver offer a rewarded video.
	/// showAds lets the next focus gain skip the on-focus ad once. gameManagerInited releases any
	/// waiting SubscriptionCoroutine.
	/// </summary>
	private bool
		inZenCombo,
		afterRestartKnifeSwiped,
		bannerIsReady,
		completeDrag,
		needNewVersion,
		nowInMultiplayer,
		lockPause,
		needCloudRestore,
		needEmitRaceDecreasePartices,
		unlimitedGr,
		needTakeScreenShot,
		takedPhoto,
		professionalClubActivated,
		premiumActivated,
		gameManagerInited,
		endlessViewTutor,
		needSendFirstSwitchModeEvent,
		dailyQuestsAlreadyOpen,
		needInstallReward;

	private bool showAds;

	/// <summary>
	/// These hold the Time.time of the last local save and the last cloud save. Both start at 0, so
	/// the first AutoSave after 10 seconds writes locally, and the first after 300 seconds also
	/// saves to the cloud.
	/// </summary>
	private float autoSaveTime, autoCloudSaveTime;

	/// <summary>
	/// combo, comboRatio and comboBars belong to Meditation scoring. smileGameOverCount counts
	/// consecutive game overs for SetSmile. subscriptionTargetPopUpCount counts losses for
	/// CheckNeedSubscriptionPopUp. The two session counters count ads shown since launch.
	/// </summary>
	private int countToNextTapTutor, countToGoNextModeTutor, reviveCount, lastCurrentNumberStat,
		actualCurrentNumberStat, price, adsCD, points, combo, comboRatio, comboBars, sessionMaxHeight,
		targetAttempt, boomAttempt, coinsMultiplier, weightDamage, knifeTurn, currentNumberStat, smileGameOverCount,
		subscriptionTargetPopUpCount, sessionWatchedRewardedVideo, sessinWatchedInterstitial;

	/// <summary>
	/// Matches the literal 30 that KnifeThrusted divides a Trees y coordinate by to get a height.
	/// </summary>
	public const float coordToHeightRatio = 30f;

	[HideInInspector]
	public string advertisingID;

	private AndroidJavaClass unityPlayerClass;
	private AndroidJavaObject currentActivity;

	/// <summary>
	/// Each of these properties queries FirebaseRemoteConfig on every access, so it reflects
	/// whatever config values are active at that moment.
	/// </summary>
	public bool
		NeedShowOfferwall => FirebaseRemoteConfig.GetValue("NeedShowOfferwall").BooleanValue;

	public bool SubscriptionForGoodUsers => FirebaseRemoteConfig.GetValue("SubscriptionForGoodUsers").BooleanValue;

	public bool SubscriptionOnFocus => FirebaseRemoteConfig.GetValue("SubscriptionOnFocus").BooleanValue;

	public bool SubscriptionStart => FirebaseRemoteConfig.GetValue("SubscriptionStart").BooleanValue;

	public bool Subscription15Losing => FirebaseRemoteConfig.GetValue("Subscription15Losing").BooleanValue;

	public bool SubscriptionColdStart => FirebaseRemoteConfig.GetValue("SubscriptionColdStart").BooleanValue;

	/// <summary>
	/// The long config values are cast to int. OnFocusAdsTime and OnFocusSubscriptionPopUpTime must
	/// be above zero for their focus checks to run, and a RewardedVideoPortion of 0 makes
	/// CheckVideoLimit always return true.
	/// </summary>
	private int OnFocusAdsTime => (int) FirebaseRemoteConfig.GetValue("OnFocusAdsTime").LongValue;

	private int OnFocusSubscriptionPopUpTime => (int) FirebaseRemoteConfig.GetValue("OnFocusSubscriptionPopUpTime").LongValue;

	private int RewardedVideoPortion => (int) FirebaseRemoteConfig.GetValue("RewardedVideoPortion").LongValue;

	private int RewardedVideoPauseMinutes => (int) FirebaseRemoteConfig.GetValue("RewardedVideoPauseMinutes").LongValue;

	public bool ProfessionalClubActivated => professionalClubActivated;

	public bool PremiumActivated => premiumActivated;

	/// <summary>
	/// Write-only; CheckNeedOpenDailyQuests reads the backing field to avoid auto-opening quests
	/// the player has already seen.
	/// </summary>
	public bool DailyQuestsAlreadyOpen {
		set {
			dailyQuestsAlreadyOpen = value;
		}
	}

	public bool NeedInstallReward {
		get {
			return needInstallReward;
		}
		set {
			needInstallReward = value;
		}
	}

	private string meditationBestText = "best series";
	private string endlessBestText = "total";
	private string treesBestText = "best height";
	private string targetBestText = "best score";

	public int SessionCount => playerData.gameVisit;

	public bool IsCrossPromoVideoActivated {
		get;
		set;
	}

	public int ShareNewRecordReward => shareNewRecordReward;

	/// <summary>
	/// The chest counter widget is refreshed only when the value actually changes.
	/// </summary>
	public int TargetAttempt {
		get {
			return targetAttempt;
		}
		set {
			if (value != targetAttempt) {
				targetAttempt = value;
				targetChestCounterControl.SetChestCounter(targetAttempt);
			}
		}
	}

	/// <summary>
	/// The widget also receives playerDataU7.attemptsPower, so playerDataU7 must be loaded before
	/// the first assignment.
	/// </summary>
	public int BoomAttempt {
		get {
			return boomAttempt;
		}
		set {
			if (value != boomAttempt) {
				boomAttempt = value;
				boomAttemptCounter.SetAttemptCounter(boomAttempt, playerDataU7.attemptsPower);
			}
		}
	}

	/// <summary>
	/// When both the old and the new price are nonzero, the old price is refunded first. For
	/// example, with price 50, assigning 80 adds 50 coins and stores 80. Assigning 0 clears the
	/// price without any payout.
	/// </summary>
	private int Price {
		get {
			return price;
		}
		set {
			if (price != 0 && value != 0) {
				Coins += price;
			}
			price = value;
		}
	}

	/// <summary>
	/// The GUI is updated only for nonzero values, so assigning 0 leaves the old points on screen;
	/// GameOver follows with guiManager.ResetPoints.
	/// </summary>
	private int Points {
		get {
			return points;
		}
		set {
			points = value;
			if (value != 0) {
				guiManager.SetPoints(points);
			}
		}
	}

	// Какая запись была до последнего бросания
	private int ComboBars {
		get {
			return comboBars;
		}
		// Every assignment refreshes the bar, even when the value is unchanged.
		set {
			comboBars = value;
			zenComboCounterBarControl.SetComboCounter(comboBars);
		}
	}

	/// <summary>
	/// The GUI reacts only to a change. Outside GamePlay it shows FailTurnCount instead of the
	/// count, which is why GameOver sets KnifeTurn to 0 after switching to GameOver.
	/// </summary>
	private int KnifeTurn {
		get {
			return knifeTurn;
		}
		set {
			if (value != knifeTurn) {
				knifeTurn = value;
				if (gameState == GameState.GamePlay) {
					guiManager.SetTurnCount(KnifeTurn, combo);
				} else {
					guiManager.FailTurnCount();
				}
			}
		}
	}

	/// <summary>
	/// The value is stored in playerData.coins. Each write refreshes the coin label and
	/// recalculates which shop items are affordable. Nothing here limits the value.
	/// </summary>
	public int Coins {
		get {
			return playerData.coins;
		}
		set {
			playerData.coins = value;
			guiManager.SetCoins(value);
			shopManager.RecalcAvailable(value);
		}
	}

	/// <summary>
	/// The GUI animates only when the value differs from the stored one. Callers that want a silent
	/// reset write the backing field to 0 first, as GameOver and ResetStats do.
	/// </summary>
	public int CurrentNumberStat {
		get {
			return currentNumberStat;
		}
		set {
			bool anim = false;
			if (currentNumberStat != value) {
				anim = true;
			}
			currentNumberStat = value;
			guiManager.SetCurrentNumber(currentNumberStat, anim);
		}
	}

	/// <summary>
	/// The setter writes playerData only on a change; there is no GUI side effect.
	/// </summary>
	public float TreesFlagHeight {
		get {
			return playerData.treesFlagHeight;
		}
		set {
			if (value != playerData.treesFlagHeight) {
				playerData.treesFlagHeight = value;
			}
		}
	}

	public bool CompleteDrag {
		get {
			return completeDrag;
		}
		set {
			completeDrag = value;
		}
	}

	public bool LockPause {
		get {
			return lockPause;
		}
		set {
			lockPause = value;
		}
	}

	public bool NeedCloudRestore {
		get {
			return needCloudRestore;
		}
		set {
			needCloudRestore = value;
		}
	}

	public int RaceWeaponIndex {
		get {
			return playerDataU2.raceWeaponsIndex;
		}
		set {
			int oldValue = playerDataU2.raceWeaponsIndex;
			// Если изменений нет или значение меньше нулевого - прекратить работу метода
			if (value == oldValue || value < 0) {
				return;
			}
			// В противном случае. Если меньше - нужно отправить игрока вниз по уровню. Нельзя от 5ого уровня опуститься вниз до 3ого
			if (value < oldValue) {
				needEmitRaceDecreasePartices = true;
			}
			// Clamp - установка значения и его ограничение между минимальным (сохранённый уровень (нельзя уменьшать уровень до сохранения!))
			// и максимальным значениями.
			playerDataU2.raceWeaponsIndex = Mathf.Clamp(value, playerDataU2.raceWeaponSaveIndex, weapons.Length - 1);
		}
	}

	/// <summary>
	/// Every write also refreshes the lives counter widget.
	/// </summary>
	public int RaceLives {
		get {
			return playerDataU2.raceLives;
		}
		set {
			playerDataU2.raceLives = value;
			racLivesCounterControl.SetLivesCounter(value);
		}
	}

	public bool IsFlippyFriendsPlayed {
		get;
		set;
	}

	public bool IsFirebaseUserSigned {
		get;
		set;
	}

	/// <summary>
	/// FindObjects must run first, because LoadPlayerData calls generator and the event handlers
	/// use the other services.
	/// </summary>
	private void Awake() {
		FindObjects();

		EventManager.onGamePlay += GameStart;
		EventManager.onSetWeapon += SetWeapon;
		EventManager.onGameOver += OnGameOverEvent;
		EventManager.onRestart += Restart;
		EventManager.onMenu += Menu;
		EventManager.onKnifeTurned += TurnKnife;
		EventManager.onChangeWeapon += ChangeWeapon;
		EventManager.onFirstGeneration += PrepareWeapon;
		EventManager.onSwitchMode += SwitchMode;
		EventManager.onKnifeTarget += KnifeTarget;
		EventManager.onKnifeThrusted += KnifeThrusted;
		EventManager.onContinueTarget += CalcTargetStats;
		EventManager.onKnifeSwiped += OnKnifeSwiped;
		EventManager.onFullTutorFinished += () => Tutor();
		EventManager.onKnifeRevive += Revive;
		EventManager.onGamePlayStarted += OnGamePlayStarted;

		gameState = GameState.Menu;

		var eventSystem = FindObjectOfType<EventSystem>();
		if (eventSystem != null) {
			// This scales a 15-pixel drag threshold from a 210 dpi baseline; at 420 dpi it becomes
			// 15 * 420 / 210 = 30. When Screen.dpi reports 0, the threshold becomes 0.
			eventSystem.pixelDragThreshold = 15 * (int)Screen.dpi / 210;
		}
		// Выключает возможность мультитача
		Input.multiTouchEnabled = false;
		LoadPlayerData();
		// При первой установке обнуляет сохранения
		if (playerData.swipeTutor) {
			// swipeTutor is true only in data that has never finished the first tutorial, and
			// ResetPlayerData sets it so. In that case every save object is rebuilt, written and
			// read back before anything else uses it.
			ResetAllPlayerData();
			SavePlayerData();
			LoadPlayerData();
		}
		LoadShopData(false);
		LoadAchievementsData();
		// Daily quests are set up only after the saved data is loaded.
		Singleton<DailyQuestsControl>.Instance.SetQuests();
		curWeaponSwapedRenderers = new List<Renderer>();
		needNewVersion = false;
		languageManager.CheckLanguage();

		LastFocusTime = DateTime.Now;

		// The Android activity is cached here for IsRewardedVideoLoaded, while CallActivity looks
		// it up again on each call.
		unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
	}


	private void Start() {
		Debug.LogError(this.gameObject.name + "??????????????????");
		// Reassigning the loaded value runs the Coins setter, which pushes it to the GUI and the
		// shop once both exist.
		Coins = playerData.coins;
		waitIdleTutor = new WaitForSeconds(idleTutorPause);
		// Until the policy is accepted, the GDPR button is shown and tutorials wait; GDPRPlayNow
		// continues the same path once the player agrees.
		if (!playerDataU6.policyAgree) {
			guiManager.ButtonSetGDPR(true);
		} else {
			NeedTutor();
		}
		SetAdsCD();
		// From here on, SubscriptionCoroutine stops waiting and runs the Premium or
		// ProfessionalClub actions queued before Start.
		gameManagerInited = true;
		adsManager.ActivateADS();
		StartCoroutine(SendComplexityEvent());
		GetAdvertisingID();
	}
	/// <summary>
	/// Records the acceptance with its local time, enables ads and then continues with the same
	/// NeedTutor check that Start skipped.
	/// </summary>
	public void GDPRPlayNow() {
		playerDataU6.policyAgree = true;
		playerDataU6.date = DateTime.Now;
		adsManager.ActivateADS();
		guiManager.ButtonSetGDPR(false);
		NeedTutor();
	}
	// Отслеживание сложности
	private IEnumerator SendComplexityEvent() {
		// Waits 3 seconds before sending the complexity event.
		yield return wait3s;
		Singleton<FirebaseAnalyticsControl>.Instance.ComplexityEvent();
	}

	/// <summary>
	/// A fresh install shows the disclaimer and marks update info version 2 as seen. Players who
	/// have finished the tutorial and are below version 2 see the update info once.
	/// </summary>
	private void NeedTutor() {
		if (playerData.swipeTutor) {
			guiManager.ButtonSetDisclaimer();
			playerDataU4.updateInfoVersion = 2;
		} else {
			if (playerDataU4.updateInfoVersion < 2) {
				guiManager.SetUpdateInfo();
				playerDataU4.updateInfoVersion = 2;
			}
		}
	}

	public void SetSubscriptionWindow() {
		subscriptionControl.SetSubscriptionWindow();
		Singleton<PremiumMembershipPlacements>.Instance.SetPlacement(PremiumMembershipPlacement.PremiumMembershipColdStart);
	}

	/// <summary>
	/// The remote value is a 1-based knife number: 3 gives knifeIndex 2. A value of 0, or one that
	/// is too large for the weapons count, skips the gift and opens the subscription window at
	/// once; otherwise the window opens as the gift's callback.
	/// </summary>
	public void SetInstallRewardWindow() {
		long value = FirebaseRemoteConfig.GetValue("InstallRewardKnifeNumber").LongValue;
		if (value == 0 || value > GetAllWeaponsCount() - 1) {
			SetSubscriptionWindow();
		} else {
			var prizeParams = new PrizeParams();
			prizeParams.knifeIndex = (int)value - 1;
			prizeParams.prizeType = PrizeType.Knife;
			rewardWindow.ButtonCollectGift(prizeParams, SetSubscriptionWindow);
		}
	}

	/// <summary>
	/// All services come from ServiceProvider; every other method assumes these fields are set.
	/// </summary>
	private void FindObjects() {
		guiManager = ServiceProvider.GuiManager;
		generator = ServiceProvider.Generator;
		adsManager = ServiceProvider.AdsManager;
		cameraControl = ServiceProvider.CameraControl;
		particlesManager = ServiceProvider.ParticlesManager;
		soundController = ServiceProvider.SoundController;
		screenShooter = ServiceProvider.ScreenShooter;
		recordShootCameraControl = ServiceProvider.RecordShootCameraControl;
		goldenShopControl = ServiceProvider.GoldenShopControl;
		gachaControl = ServiceProvider.GachaControl;
		achivmentsManager = ServiceProvider.AchivmentsManager;
		firebaseStorageControl = ServiceProvider.FirebaseStorageControl;
		lobbyController = ServiceProvider.LobbyController;
		shopManager = ServiceProvider.ShopManager;
		subscriptionControl = ServiceProvider.SubscriptionControl;
		botsManager = ServiceProvider.BotsManager;
		fightGeneration = ServiceProvider.FightGeneration;
		boomGeneration = ServiceProvider.BoomGeneration;
		languageManager = ServiceProvider.LanguageManager;
		rewardWindow = ServiceProvider.RewardWindow;
		iAPManager = ServiceProvider.IAPManager;
	}

	/// <summary>
	/// Stops the swipe watchdog, golden rush and pending auto points, hides the weapon and saves.
	/// It then retries the deferred new-version and cloud-restore pop-ups.
	/// </summary>
	private void Menu() {
		// Disable ClickDetector on menu
		SetClickDetector(false);
		// Метод останавливает уже включенный ранее corutine
		StopAntiBugRestart();
		//При переходе из меню в обычный режим отображения врапалась комбо система
		StopCombobarsCoroutine();
		StopAutoSetPoints();
		soundController.PlayFightTheme(false);
		guiManager.ChangeState(GuiState.Menu);
		gameState = GameState.Menu;
		curWeapon
			.gameObject
			.SetActive(false);
		particlesManager.SetContainers();
		IsNeedNewVersionPopUp();
		IsNeedCloudRestorePopUp();
		SavePlayerData();
	}

	/// <summary>
	/// In Race the level weapon is selected before the mode is set up. ResetStats runs before
	/// SetStats, so the best-number slot is written after the counters are cleared, and level
	/// generation starts before the tutorial and idle timer are armed.
	/// </summary>
	private void GameStart() {
		if (guiManager.GetCurrentGuiState() != GuiState.GamePlay) {
			guiManager.ChangeState(GuiState.GamePlay);
			gameState = GameState.GamePlay;
		}
		if (generator.mode == GameMode.Race) {
			// Меняет оружие на соответствующее индексу
			EventManager.ChangeWeapon(RaceWeaponIndex);
		}
		SetModeParams();
		cameraControl.SetParametrs();
		particlesManager.SetContainers(generator.mode);
		particlesManager.EmitModeParticles(generator.mode);
		ResetStats();
		SetStats();
		generator.GenerateStart();
		Tutor();
		SetIdleTutor();
		StopCombobarsCoroutine();
		StopContinueBoomCoroutine();

		CheckWeaponMaterial();

		SetClickDetector();

		GC.Collect();
	}

	/// <summary>
	/// Handles the end of one throw or run. It updates the records for the mode, then clears the
	/// turn counter and points, then schedules AutoRestart.
	/// </summary>
	private void GameOver() {
		// Prevent multi call bug
		if (gameState == GameState.GameOver) {
			return;
		}
		// A Boom stick has already scheduled ContinueBoom, so a game over arriving during that
		// second is ignored.
		if (GetGeneratorMode() == GameMode.Boom && continueBoomCoroutine != null) {
			return;
		}
		gameState = GameState.GameOver;
		SetSmile();
		switch (generator.mode) {
			case GameMode.Meditation:
				SaveStats();
				// Meditation pays the banked run score as coins, e.g. a run of 14 gives 14 coins
				// through SetMoney.
				SetMoney(lastCurrentNumberStat);
				// Zeroing the backing field first keeps the setter below from animating when the
				// score was already zero.
				if (lastCurrentNumberStat == 0) {
					currentNumberStat = 0;
				}
				CurrentNumberStat = 0;
				actualCurrentNumberStat = 0;
				break;
			case GameMode.Trees:
				SaveStats();
				break;
			case GameMode.Target:
				SaveStats();
				currentNumberStat = 0;
				break;
			case GameMode.Race:
				SaveStats();
				// Уменьшает уровень. Если это не последний уровень, то
				if (RaceLives == 0) {
					if (playerDataU2.raceWeaponSaveIndex < RaceWeaponIndex) {
						RaceWeaponIndex--;
						// Скрывает иконку сохранения уровня
						if (RaceWeaponIndex == 0 || RaceWeaponIndex == playerDataU2.raceWeaponSaveIndex) {
							raceSaveKnifeControl.Hide();
						}
					}
				} else {
					RaceLives--;
				}
				break;
			case GameMode.Boom:
				boomGeneration.Attempted();
				break;
		}
		KnifeTurn = 0;
		Points = 0;
		guiManager.ResetPoints();
		// A run that ended during unlimited golden rush offers a rewarded video worth 1 coin and
		// the no-ads pop-up, unless ads are already off.
		if (unlimitedGr && !IsNoAdsPurchased()) {
			// Set 1 Coin after ad.
			ShowRewardedVideo(() => SetMoney(1), "GoldenRush");
			ShowNoadsPopUp();
		}
		StopCombobarsCoroutine();
		StopChangeKnifeCoroutine();
		CheckWeaponMaterial();
		StopAntiBugRestart();
		// GameOver itself never restarts; AutoRestart does so half a second later, or offers a
		// revive.
		StartCoroutine(AutoRestart());
		NextModeTutor();

		CheckNeedSubscriptionPopUp();
		SetComplexity(false);
	}

	/// <summary>
	/// A Trees run at or above treesReviveAvailableHeight can be revived up to 3 times per run;
	/// Restart sets reviveCount back to 0. A revive also needs a loaded video and a free slot in
	/// the video limit.
	/// </summary>
	private IEnumerator AutoRestart() {
		yield return wait05s;
		if (generator.mode == GameMode.Trees &&
				CurrentNumberStat >= treesReviveAvailableHeight &&
				reviveCount < 3 &&
				IsRewardedVideoLoaded() &&
				CheckVideoLimit()) {
			ReviveToReward();
		} else {
			EventManager.Restart();
		}
	}

	private IEnumerator ContinueTarget() {
		yield return wait1s;
		EventManager.ContinueTarget();
	}

	/// <summary>
	/// Clearing the handle after the event releases the Boom guard in GameOver.
	/// </summary>
	private IEnumerator ContinueBoom() {
		yield return wait1s;
		EventManager.ContinueBoom();
		continueBoomCoroutine = null;
	}

	private void StopContinueBoomCoroutine() {
		if (continueBoomCoroutine != null) {
			StopCoroutine(continueBoomCoroutine);
			continueBoomCoroutine = null;
		}
	}

	/// <summary>
	/// Resumes play after a loss or a mode switch. StopAllCoroutines runs before the Menu guard, so
	/// even an ignored restart cancels the pending timers. Each mode then resets its own counters.
	/// </summary>
	private void Restart() {
		StopAntiBugRestart();
		StopContinueBoomCoroutine();
		StopAllCoroutines();
		// Prevent multi call bug
		if (gameState == GameState.Menu) {
			return;
		}
		guiManager.ChangeState(GuiState.GamePlay);
		gameState = GameState.GamePlay;
		reviveCount = 0;
		afterRestartKnifeSwiped = false;
		switch (generator.mode) {
			case GameMode.Endless:
				ResetStats(false);
				break;
			case GameMode.Meditation:
				ResetStats();
				break;
			case GameMode.Trees:
				ResetStats();
				guiManager.SetTreesArrowUp((int)playerData.treesMaxHeight - currentNumberStat);
				break;
			case GameMode.Target:
				ResetStats();
				guiManager.PrepareTargetAttemt();
				break;
			// Race picks the weapon for the current level, plays the level-down effect if the last
			// loss cost a level, and shows the level as index + 1 while keeping it through
			// ResetStats(false).
			case GameMode.Race:
				// Меняет оружие на соответствующее индексу
				EventManager.ChangeWeapon(RaceWeaponIndex);
				if (needEmitRaceDecreasePartices) {
					SoundManager.Play("racePrevKnife");
					particlesManager.RaceUpParticles(curWeapon.position, false);
					needEmitRaceDecreasePartices = false;
				}
				// В главном меню отображает текущий уровень как число
				CurrentNumberStat = RaceWeaponIndex + 1;
				// Обнуляет статистику БЕЗ СБРОСА ТЕКУЩЕГО УРОВНЯ (resetCurrentNumberStat = false)
				ResetStats(false);
				if (playerDataU2.raceTutor) {
					guiManager.SetRaceTutor();
				}
				break;
			case GameMode.Boom:
				// With no Boom attempts left, the knife stays hidden.
				if (BoomAttempt == 0) {
					curWeapon.gameObject.SetActive(false);
				}
				break;
		}
		NextTutor(true);
		SetIdleTutor();
		// Saves are throttled: see AutoSave.
		AutoSave();
		GC.Collect();
	}

	// Телепорт в определённый режим
	private void SwitchMode(GameMode mode) {
		#region Boring Logic

		guiManager.ResetTurnCount();
		guiManager.ResetSmile();
		guiManager.SetNewRecordNotify(false);
		cameraControl.SetParametrs();
		SetModeParams();
		ResetStats();
		Restart();
		SetStats();
		StopCombobarsCoroutine();
		StopAutoSetPoints();

		#endregion
		CheckWeaponMaterial();
		CheckNeedOpenDailyQuests();
		DisableModsTapTutor();
		Tutor();
		SetIdleTutor();
		ShowAds();
		SavePlayerData();
		// The first-mode analytics event is sent once, after the final tutorial step sets the
		// flag.
		if (needSendFirstSwitchModeEvent) {
			Singleton<FirebaseAnalyticsControl>.Instance.FirstChooseMode(mode);
			needSendFirstSwitchModeEvent = false;
		}
		if (mode == GameMode.Race) {
			// Меняет оружие на соответствующее индексу
			EventManager.ChangeWeapon(RaceWeaponIndex);
		} else {
			// Меняет оружие на соответствующее
			EventManager.ChangeWeapon(curWeaponId);
		}
		soundController.PlayFightTheme(false);
	}

	/// <summary>
	/// Cycles through the modes in this order: Meditation, Endless, Trees, Target, Race, Fight,
	/// Boom, then back to Meditation. The multiplayer mode counts as Endless. A mode not listed
	/// switches to itself again.
	/// </summary>
	public void SetNewMode(bool next) {
		GameMode destMode = generator.mode;
		switch (destMode) {
			case GameMode.Endless:
			case GameMode.EndlessMultiPlayer:
				destMode = next ? GameMode.Trees : GameMode.Meditation;
				break;
			case GameMode.Meditation:
				destMode = next ? GameMode.Endless : GameMode.Boom;
				break;
			case GameMode.Trees:
				destMode = next ? GameMode.Target : GameMode.Endless;
				break;
			case GameMode.Target:
				destMode = next ? GameMode.Race : GameMode.Trees;
				break;
			case GameMode.Race:
				destMode = next ? GameMode.Fight : GameMode.Target;
				break;
			case GameMode.Fight:
				destMode = next ? GameMode.Boom : GameMode.Race;
				break;
			case GameMode.Boom:
				destMode = next ? GameMode.Meditation : GameMode.Fight;
				break;
		}
		EventManager.SwitchMode(destMode);
	}

	/// <summary>
	/// Index 4 also starts the multiplayer lookup before switching. An unknown index switches to
	/// the current mode again.
	/// </summary>
	public void SetNewMode(int index) {
		GameMode destMode = generator.mode;
		switch (index) {
			case 0:
				destMode = GameMode.Meditation;
				break;
			case 1:
				destMode = GameMode.Endless;
				break;
			case 2:
				destMode = GameMode.Trees;
				break;
			case 3:
				destMode = GameMode.Target;
				break;
			case 4:
				destMode = GameMode.EndlessMultiPlayer;
				StartMultiplayer();
				break;
			case 5:
				destMode = GameMode.Race;
				break;
			case 6:
				destMode = GameMode.Fight;
				break;
			case 7:
				destMode = GameMode.Boom;
				break;
		}
		EventManager.SwitchMode(destMode);
	}

	public void SetNewMode(GameMode mode) {
		if (mode == GameMode.None) {
			return;
		}
		EventManager.SwitchMode(mode);
	}

	/// <summary>
	/// Turns off every mode's GUI first, so only the selected mode's elements stay prepared.
	/// </summary>
	private void SetModeParams() {
		GameMode mode = generator.mode;

		particlesManager.SetContainers(mode);
		guiManager.SetBestColor(mode);
		guiManager.SetBestText(mode);
		guiManager.ResetTargetAttempt();
		guiManager.PrepareTrees(false);
		guiManager.PrepareZen(false);
		guiManager.PrepareEndless(false);
		guiManager.PrepareRace(false);
		guiManager.PrepareTarget(false);
		guiManager.PrepareFight(false);
		guiManager.PrepareBoom(false);
		switch (mode) {
			case GameMode.Endless:
				guiManager.PrepareEndless();
				break;
			case GameMode.Meditation:
				guiManager.PrepareZen();
				break;
			case GameMode.Trees:
				guiManager.PrepareTrees();
				break;
			case GameMode.Target:
				guiManager.PrepareTargetAttemt();
				guiManager.PrepareTarget();
				break;
			case GameMode.EndlessMultiPlayer:
				break;
			case GameMode.Race:
				guiManager.PrepareRace();
				break;
			case GameMode.Fight:
				guiManager.PrepareFight();
				break;
			case GameMode.Boom:
				guiManager.PrepareBoom();
				break;
		}
	}

	/// <summary>
	/// The ref value is not used. The order matters: the combo timer stops, the tutorial hides, and
	/// a 4-second watchdog starts that forces a game over unless a stick stops it. The current
	/// score is then copied to lastCurrentNumberStat before the throw counters go up.
	/// </summary>
	private void OnKnifeSwiped(ref float value) {
		CheckComboTime();
		DisableTutor();
		StartAntiBugRestart();
		// To prevent bug when use zen combo and try to get coins and knive.
		StopAutoSetPoints();
		afterRestartKnifeSwiped = true;
		playerData.firstSwipeKnife = false;
		lastCurrentNumberStat = actualCurrentNumberStat;
		SetThrows();
	}

	/// <summary>
	/// Handles a knife that stuck. It stops the swipe watchdog, counts the stick, and applies
	/// scoring for the current mode. newTrust marks a stick on a new platform. Every path ends by
	/// clearing the turn count, advancing the tutorial, re-arming the idle timer and recording a
	/// stick for complexity.
	/// </summary>
	private void KnifeThrusted(Vector3 pos, bool newTrust) {
		StopAntiBugRestart();

		playerDataU9.allSuccesfullSticks++;

		switch (generator.mode) {
			case GameMode.Endless:
				playerDataU9.arcadeSuccesfullSticks++;
				Singleton<FirebaseAnalyticsControl>.Instance.ArcadeModeThrowKnifeStickedSuccesfull();
				// In Endless, sticking again on the same platform resets combo to 1; a new
				// platform adds its range to the total and refreshes the ad TV.
				if (!newTrust) {
					combo = 1;
				} else {
					int endlessThrustRange = generator.GetEndlessThrustRange();
					Singleton<DailyQuestsControl>.Instance.ArcadePlatform(endlessThrustRange);
					pointsControl.SpawnText(curWeapon.position, curWeaponRender.bounds.center,
						curWeaponRig.angularVelocity.z, endlessThrustRange, PoinsType.Thrust, generator.mode);
					endlessPrizeCounterControl.SetPrizeCounter(true);
					playerData.endlessTotalObjects += endlessThrustRange;
					SaveStats();
					SetSmile();
					GeneratorEndlessTVInit();
				}
				break;
			case GameMode.Meditation:
				playerDataU9.comboSuccesfullSticks++;
				Singleton<FirebaseAnalyticsControl>.Instance.ComboModeThrowKnifeStickedSuccesfull();
				Singleton<DailyQuestsControl>.Instance.ComboThrust();
				guiManager.ApplyPoints();
				// The points shown are coinsMultiplier * comboRatio * club multiplier; e.g. a x2
				// knife in golden rush with the club shows 2 * 2 * 3 = 12.
				pointsControl.SpawnText(curWeapon.position, curWeaponRender.bounds.center,
					curWeaponRig.angularVelocity.z, coinsMultiplier * comboRatio * GetProfessionalClubCoinsMultiplier(),
					PoinsType.Thrust, generator.mode);
				if (actualCurrentNumberStat > playerData.meditationMaxThrust && !playerData.newModsTutor) {
					FullRecordTakeScreenshoot(actualCurrentNumberStat);
					Singleton<DailyQuestsControl>.Instance.ComboRecord();
				}
				// Each Meditation stick adds a combo bar and starts the 3-second auto banking of
				// points.
				combo = 1;
				CheckComboBars();
				AutoSetPoints();
				SetSmile();
				break;
			case GameMode.Trees:
				playerDataU9.climbSuccesfullSticks++;
				Singleton<FirebaseAnalyticsControl>.Instance.ClimbModeThrowKnifeStickedSuccesfull();
				// The division is an integer division: y 95.6 rounds to 96 and gives height 3.
				// With actualCurrentNumberStat 1 and sessionMaxHeight 2, the gain shown is 2, and
				// the session max becomes 3.
				int height = Mathf.RoundToInt(pos.y) / 30;
				int heightGain = height - actualCurrentNumberStat;
				if ((heightGain > 0) && (sessionMaxHeight < height)) {
					pointsControl.SpawnText(curWeapon.position, curWeaponRender.bounds.center,
						curWeaponRig.angularVelocity.z, heightGain, PoinsType.Thrust, generator.mode);
					sessionMaxHeight = height;
					Singleton<DailyQuestsControl>.Instance.ClimbUp(height);
					if (actualCurrentNumberStat > playerData.treesMaxHeight) {
						FullRecordTakeScreenshoot(actualCurrentNumberStat);
						Singleton<DailyQuestsControl>.Instance.ClimbRecord();
					}
				}
				SetSmile();
				guiManager.SetTreesArrowUp((int)playerData.treesMaxHeight - currentNumberStat);
				// This pose is what ReviveReward restores after a rewarded revive.
				lastKnifePos = curWeapon.position;
				lastKnifeRot = curWeapon.rotation;
				break;
			case GameMode.Race:
				playerDataU9.raceSuccesfullSticks++;
				Singleton<FirebaseAnalyticsControl>.Instance.RaceModeThrowKnifeStickedSuccesfull();
				if (newTrust) {
					int raceThrustRange = generator.GetRaceThrustRange();
					if (RaceWeaponIndex < weapons.Length - 1) {
						pointsControl.SpawnText(curWeapon.position, curWeaponRender.bounds.center,
							curWeaponRig.angularVelocity.z, raceThrustRange, PoinsType.Thrust, generator.mode);
					}
					// last is taken before the index moves, so a stick on the final weapon pays
					// coins instead of changing the knife.
					bool last = RaceWeaponIndex + 1 >= weapons.Length;
					RaceWeaponIndex += raceThrustRange;
					playerDataU2.raceTotalObjects += raceThrustRange;
					// A new best level gets the record camera ready, and ChangeWeapon takes the
					// photo once the next knife is in place.
					if (RaceWeaponIndex + 1 > playerDataU2.raceTotalWeapons) {
						recordShootCameraControl.PrepareCamera();
						guiManager.SetRecordText(RaceWeaponIndex + 1, true);
						needTakeScreenShot = true;
						Singleton<DailyQuestsControl>.Instance.RaceRecord();
					}
					if (!last) {
						changeKnifeCoroutine = StartCoroutine(ChangeKnifeCoroutine());
					}
					// Do not show prize after rewarded video.
					// Also prevent free money for AFK
					else {
						// On the final weapon the stick pays 100 coins, or 300 with the club, and
						// no screenshot is taken.
						SetMoney(100 * GetProfessionalClubCoinsMultiplier());
						needTakeScreenShot = false;
					}
					SetSmile();
					// The save control is shown only on the first two levels (index 0 or 1).
					if (RaceWeaponIndex <= 1) {
						raceSaveKnifeControl.Show();
					} else {
						raceSaveKnifeControl.Hide(false);
					}
					Singleton<AchivmentsControl>.Instance.CheckSwitchWeapons();
				}
				break;
			case GameMode.Fight:
				playerDataU9.fightSuccesfullSticks++;
				Singleton<FirebaseAnalyticsControl>.Instance.FightModeThrowKnifeStickedSuccesfull();
				Singleton<DailyQuestsControl>.Instance.FightPlatform();
				if (newTrust) {
					SetSmile();
					int fightThrustRange = generator.GetFightThrustRange();
					pointsControl.SpawnText(curWeapon.position, curWeaponRender.bounds.center,
						curWeaponRig.angularVelocity.z, fightThrustRange, PoinsType.Thrust, generator.mode);
					fightPositionCounter.SetPlayerCounter(fightThrustRange);
				}
				break;
			case GameMode.Boom:
				playerDataU9.boomSuccesfullSticks++;
				Singleton<FirebaseAnalyticsControl>.Instance.BoomModeThrowKnifeStickedSuccesfull();
				// Boom advances through ContinueBoom after one second, and GameOver checks this
				// handle.
				continueBoomCoroutine = StartCoroutine(ContinueBoom());
				break;
		}
		KnifeTurn = 0;
		NextTutor();
		SetIdleTutor();
		SetComplexity(true);
	}

	/// <summary>
	/// A zero position means the text appears at the knife.
	/// </summary>
	public void BoomSpawnPoints(int points, Vector3 position) {
		pointsControl.SpawnText(position == Vector3.zero ? curWeapon.position : position, curWeaponRender.bounds.center,
			curWeaponRig.angularVelocity.z, points * GetProfessionalClubCoinsMultiplier(), PoinsType.Thrust, generator.mode);
	}

	/// <summary>
	/// The half-second delay lets the stick register before the knife is swapped for the next
	/// level's weapon.
	/// </summary>
	private IEnumerator ChangeKnifeCoroutine() {
		yield return wait05s;
		EventManager.ChangeWeapon(RaceWeaponIndex);
		SoundManager.Play("raceNextKnife");
		particlesManager.RaceUpParticles(curWeapon.position, true);
	}

	/// <summary>
	/// The handle is not cleared, so stopping it again later has no effect.
	/// </summary>
	private void StopChangeKnifeCoroutine() {
		if (changeKnifeCoroutine != null) {
			StopCoroutine(changeKnifeCoroutine);
		}
	}

	/// <summary>
	/// Turns count only in GamePlay and only after the first swipe since Restart; only Meditation
	/// awards turn points.
	/// </summary>
	private void TurnKnife() {
		if (gameState != GameState.GamePlay) {
			return;
		}

		if (!afterRestartKnifeSwiped) {
			return;
		}

		SoundManager.Play("pointsTurn");
		// В медитации при вращении бросающегося ножа происходит начисление жетонов.
		if (generator.mode == GameMode.Meditation) {
			KnifeTurn++;
			pointsControl.SpawnText(curWeapon.position, curWeaponRender.bounds.center,
				curWeaponRig.angularVelocity.z,
				coinsMultiplier * comboRatio * GetProfessionalClubCoinsMultiplier(), PoinsType.Turn,
				generator.mode);
		}
	}

	// Обновление слота "НАЙДЕНО" в главном меню
	private void SetStats(bool anim = false) {
		switch (generator.mode) {
			case GameMode.Endless:
				guiManager.SetBestNumber(playerData.endlessTotalObjects, anim);
				break;
			case GameMode.Meditation:
				guiManager.SetBestNumber(playerData.meditationMaxThrust, anim);
				break;
			case GameMode.Trees:
				guiManager.SetBestNumber((int)playerData.treesMaxHeight, anim);
				break;
			case GameMode.Target:
				guiManager.SetBestNumber(playerData.targetMaxCombo, anim);
				break;
			case GameMode.Race:
				guiManager.SetBestNumber(playerDataU2.raceTotalWeapons, anim);
				break;
			case GameMode.Fight:
				guiManager.SetBestNumber(playerDataU4.fightLevel + 1, anim);
				break;
			case GameMode.Boom:
				guiManager.SetBestNumber(playerDataU7.boomLevel + 1, anim);
				break;
		}
	}

	// Только после проигрыша (!)
	private void SaveStats() {
		switch (generator.mode) {
			case GameMode.Endless:
				SetStats(true);
				break;
			case GameMode.Meditation:
				if (lastCurrentNumberStat > playerData.meditationMaxThrust) {
					playerData.meditationMaxThrust = lastCurrentNumberStat;
					SetStats(true);
					// Текст "ПОБИТ РЕКОРД" в неновоиспечённом режиме не появляется!
					if (!playerData.newModsTutor) {
						guiManager.SetNewRecordNotify(true);
					}
				}
				break;
			case GameMode.Trees:
				if (actualCurrentNumberStat > playerData.treesMaxHeight) {
					playerData.treesMaxHeight = actualCurrentNumberStat;
					generator.SaveFlagPos();
					SetStats(true);
					// Текст "ПОБИТ РЕКОРД" в неновоиспечённом режиме не появляется!
					if (!playerData.newModsTutor) {
						guiManager.SetNewRecordNotify(true);
					}
				}
				break;
			case GameMode.Target:
				if (actualCurrentNumberStat > playerData.targetMaxCombo) {
					playerData.targetMaxCombo = actualCurrentNumberStat;
					SetStats(true);
					// Текст "ПОБИТ РЕКОРД" в неновоиспечённом режиме не появляется!
					if (!playerData.newModsTutor) {
						guiManager.SetNewRecordNotify(true);
					}
					break;
				}
				break;
			case GameMode.Race:
				// A Race best is recorded only once lives are 0; GameOver calls this before it
				// removes a life.
				if (RaceWeaponIndex + 1 > playerDataU2.raceTotalWeapons && RaceLives == 0) {
					playerDataU2.raceTotalWeapons = RaceWeaponIndex + 1;
					SetStats(false);
					// Текст "ПОБИТ РЕКОРД" в неновоиспечённом режиме не появляется!
					if (!playerData.newModsTutor && takedPhoto) {
						guiManager.SetNewRecordNotify(true);
					}
				}
				break;
			case GameMode.Fight:
				SetStats(true);
				break;
			case GameMode.Boom:
				SetStats(false);
				break;
		}
	}

	// К сохранённым восстанавливает только значения, обозначенные символом () (= значения по умолчанию)
	public void ResetStats(bool resetCurrentNumberStat = true) {
		knifeTurn = 0;
		combo = 0;
		Points = 0;
		ComboBars = 0; //(комбо-бар)
		comboRatio = 1;
		sessionMaxHeight = 0;
		if (resetCurrentNumberStat) {
			currentNumberStat = 0;
			CurrentNumberStat = 0; //(Слот "ПОПУЛЯРНОСТЬ")
			actualCurrentNumberStat = 0;  //(Число очков игрока в углу игрового экрана)
			lastCurrentNumberStat = 0;  //(Число очков игрока, отобр. после проигрыша)
			TargetAttempt = 0;      //(известка)
		}
		guiManager.SetCurrentText(string.Empty);
	}

	/// <summary>
	/// Adds the pending price and clears it. Because the new value is 0, the Price setter's refund
	/// branch is skipped and the price is paid once: a Price of 50 adds 50 coins.
	/// </summary>
	public void SetPricing() {
		Coins += Price;
		Price = 0;
	}

	public void SetPoints() {
		CurrentNumberStat += Points;
		Points = 0;
	}

	// Изменение смайла при определённом счёте / при проигрыше
	// Если сыграны оба flag, то сначала отобразиться хороший смайл, а потом плохой
	public void SetSmile(bool playGood = false, bool playBad = false) {
		if ((playerData.buyNewKnifeTutor || !playerDataU1.smile) ||
			generator.mode == GameMode.Boom) {
			return;
		}
		GameMode mode = generator.mode;
		// Состояние игры - гэйм плэй
		if (gameState == GameState.GamePlay) {
			// Если счёт игрока достиг 10, то
			if (playGood || smileGameOverCount >= 5 || CurrentNumberStat % 10 == 0 && CurrentNumberStat != 0 &&
				mode != GameMode.Race && mode != GameMode.Fight) {
				if (!playBad) {
					// Отображает хороший смайл
					guiManager.SetSmile(goodSmiles[UnityEngine.Random.Range(0, goodSmiles.Length)]);
					// Проигрывает звук, соответствующий хорошему смайлу
					SoundManager.Play("smileGood");
				}
			}
			if (playBad) {
				// Если счёт игрока меньше 10, то
				if (CurrentNumberStat < 10) {
					// Отображает плохой смайл
					guiManager.SetSmile(badSmiles[UnityEngine.Random.Range(0, badSmiles.Length)]);
					// Проигрывает звук, соответствующий плохому смайлу
					SoundManager.Play("smileBad");
				}
				// Если счёт игрока больше 10, то
				else if (CurrentNumberStat >= 10) {
					// Отображает очень плохой смайл
					guiManager.SetSmile(veryBadSmiles[UnityEngine.Random.Range(0, veryBadSmiles.Length)]);
					// Проигрывает звук, соответствующий очень плохому смайлу
					SoundManager.Play("smileVeryBad");
				}
			}
			// Any call during play resets the game-over streak.
			smileGameOverCount = 0;
		} else if (gameState == GameState.GameOver) {
			smileGameOverCount++;
			if (smileGameOverCount % 10 == 0 || (mode != GameMode.Endless && mode != GameMode.Race &&
				 mode != GameMode.Fight && CurrentNumberStat > 30)) {
				guiManager.SetSmile(veryBadSmiles[UnityEngine.Random.Range(0, veryBadSmiles.Length)]);
				SoundManager.Play("smileVeryBad");
			} else if (smileGameOverCount == 5 ||
						(mode != GameMode.Endless && mode != GameMode.Race && mode != GameMode.Fight &&
						CurrentNumberStat > 10) || mode == GameMode.Meditation && ComboBars == 7) {
				guiManager.SetSmile(badSmiles[UnityEngine.Random.Range(0, badSmiles.Length)]);
				SoundManager.Play("smileBad");
			}
		}
	}

	/// <summary>
	/// SetSinglePoint moves the displayed score and ApplySinglePoint moves the score used for
	/// records. Both are ignored after a game over, except in Boom.
	/// </summary>
	public void SetSinglePoint(int singlePoint) {
		if (gameState != GameState.GameOver || GetGeneratorMode() == GameMode.Boom) {
			CurrentNumberStat += singlePoint;
		}
	}

	public void ApplySinglePoint(int singlePoint) {
		if (gameState != GameState.GameOver || GetGeneratorMode() == GameMode.Boom) {
			actualCurrentNumberStat += singlePoint;
		}
	}

	public int GetActualNumberStat() {
		return actualCurrentNumberStat;
	}

	public bool InZenCombo() {
		return inZenCombo;
	}

	/// <summary>
	/// Outside golden rush, each stick adds a bar. The 8th bar starts golden rush.
	/// </summary>
	private void CheckComboBars() {
		if (!inZenCombo) {
			ComboBars++;
			zenComboCounterBarControl.SetShootAnim(ComboBars);
			comboRatio = 1;
		}
		// При максимальном комбо-баре
		if (!inZenCombo && ComboBars == 8) {
			Singleton<DailyQuestsControl>.Instance.ComboGoldenRush();
			comboBarsCoroutine = StartCoroutine(StartComboBars());
		}
	}

	/// <summary>
	/// Counts the quest and freezes the countdown with unlimitedGr. Outside a rush it starts one at
	/// once.
	/// </summary>
	public void SetGoldenRushImmediately() {
		Singleton<DailyQuestsControl>.Instance.ComboTnt();
		unlimitedGr = true;
		if (!inZenCombo) {
			// Set 7 for slowing counter decreasing at 1 sec.
			ComboBars = 7;
			CheckComboBars();
		}
	}

	/// <summary>
	/// Ends a running golden rush at once and clears unlimitedGr; the countdown in StartComboBars
	/// is stopped first so it cannot reset anything later.
	/// </summary>
	private void StopCombobarsCoroutine() {
		if (comboBarsCoroutine != null) {
			StopCoroutine(comboBarsCoroutine);
		}
		if (inZenCombo) {
			soundController.PlayGoldenRushTheme(false, false);
			curGoldenRushParticlesGo.SetActive(false);
			zenComboCounterBarControl.GoldenRushAnim(false);
			inZenCombo = false;
			unlimitedGr = false;
		}
	}

	/// <summary>
	/// For the whole rush comboRatio is 2, which doubles Meditation points. Unless unlimitedGr is
	/// set, one bar drains per second, so a full 8-bar rush lasts about 8 seconds before the weapon
	/// gets its standard material back.
	/// </summary>
	private IEnumerator StartComboBars() {
		goldenRushControl.SetGoldenRush();
		inZenCombo = true;
		comboRatio = 2;
		SetCurWeaponMaterial(ref goldMaterial);
		curGoldenRushParticlesGo.SetActive(true);
		zenComboCounterBarControl.GoldenRushAnim(true);
		soundController.PlayGoldenRushTheme(true, true);
		while (ComboBars > 0) {
			yield return wait1s;
			if (!unlimitedGr) {
				ComboBars--;
				SoundManager.Play("counterDecrease");
			}
		}
		soundController.PlayGoldenRushTheme(false, true);
		zenComboCounterBarControl.GoldenRushAnim(false);
		curGoldenRushParticlesGo.SetActive(false);
		SetCurWeaponMaterial(ref standartMaterial);
		comboRatio = 1;
		inZenCombo = false;
		unlimitedGr = false;
	}


	private void SetCombo() {
		combo++;
		if (combo <= 2) {
			comboCoroutine = StartCoroutine(Combo(wait1s));
			comboRatio = 1;
		} else if (combo == 3) {
			comboCoroutine = StartCoroutine(Combo(wait05s));
			comboRatio = 2;
		} else {
			comboCoroutine = StartCoroutine(Combo(wait05s));
			comboRatio = 3;
		}
	}

	public void CameraShake() {
		cameraControl.FastCameraShake();
	}

	/// <summary>
	/// Stops any pending combo timeout; at combo 2 it also hides the combo timer.
	/// </summary>
	private void CheckComboTime() {
		if (combo == 2) {
			guiManager.SetComboTimer(false);
		}
		if (comboCoroutine != null) {
			StopCoroutine(comboCoroutine);
		}
	}

	private IEnumerator Combo(WaitForSeconds wait) {
		yield return wait;
		combo = 0;
	}

	private void AddPoints() {
		if (generator.mode == GameMode.Meditation) {
			Points += coinsMultiplier * comboRatio;
		}
	}

	// Ссылается на полстолько опций, поэтому лучше отсюда и не уберешь.
	public GameMode GetGeneratorMode() {
		return generator.mode;
	}

	public GuiState GetGuiState() {
		return guiManager.GetCurrentGuiState();
	}

	public void SpendMoney(int money) {
		if (money == 0) {
			return;
		}
		Coins -= money;
	}

	/// <summary>
	/// Amounts of zero or less are ignored. Earned coins also count toward allEarnedCoins and the
	/// money achievement.
	/// </summary>
	public void SetMoney(int money) {
		if (money <= 0) {
			return;
		}
		Coins += money;
		playerDataU2.allEarnedCoins += money;
		Singleton<AchivmentsControl>.Instance.CheckMoney();
	}

	public void CloudMessagingReward(int coins) {
		SetMoney(coins);
		guiManager.ShowCloudMessagingPopUp(coins);
	}

	public void SetLives() {
		RaceLives = 3;
	}

	// В точку
	private void KnifeTarget(ref int points) {
		StopAntiBugRestart();

		playerDataU9.allSuccesfullSticks++;
		playerDataU9.targetSuccesfullSticks++;
		Singleton<FirebaseAnalyticsControl>.Instance.TargetModeThrowKnifeStickedSuccesfull();
		if (points >= 4) {
			Singleton<DailyQuestsControl>.Instance.TargetIdealThrust();
		}
		Singleton<DailyQuestsControl>.Instance.TargetThrust();
		// The next turn count must wait for a new swipe.
		afterRestartKnifeSwiped = false;
		pointsControl.SpawnText(curWeapon.position, curWeaponRender.bounds.center,
			curWeaponRig.angularVelocity.z, coinsMultiplier * points * GetProfessionalClubCoinsMultiplier(),
			PoinsType.Thrust, generator.mode);
		SetSmile();
		TargetAttempt++;
		targetChestCounterControl.SetShootAnim(TargetAttempt);
		if (actualCurrentNumberStat > playerData.targetMaxCombo) {
			FullRecordTakeScreenshoot(actualCurrentNumberStat);
			Singleton<DailyQuestsControl>.Instance.TargetRecord();
		}

		if (TargetAttempt == 8) {
			SetSmile(true);
			Singleton<DailyQuestsControl>.Instance.TargetBox();
		}

		if (points == 0) {
			GameOver();
		} else {
			StartCoroutine(ContinueTarget());
		}
		SetIdleTutor();
		SetComplexity(true);
	}

	/// <summary>
	/// Two seconds after a Meditation stick the score is highlighted, and one second later it is
	/// banked. A swipe in between cancels both through StopAutoSetPoints.
	/// </summary>
	private void AutoSetPoints() {
		setPointsCoroutine = StartCoroutine(AutoSetPointsCoroutine());
	}

	private void StopAutoSetPoints() {
		if (setPointsCoroutine != null) {
			StopCoroutine(setPointsCoroutine);
		}
		guiManager.SetActionCurrentNumber(false);
	}

	private IEnumerator AutoSetPointsCoroutine() {
		yield return wait2s;
		guiManager.SetActionCurrentNumber(true);
		yield return wait1s;
		// Banking saves the record and pays the score as coins: an actual score of 12 gives 12
		// coins, and both scores then return to 0.
		lastCurrentNumberStat = actualCurrentNumberStat;
		SaveStats();
		SetMoney(lastCurrentNumberStat);
		CurrentNumberStat = 0;
		actualCurrentNumberStat = 0;
	}

	// Continue target gameplay
	// После нажатия на кнопку продолжения сек. разруха в визуальной системе очков, стартовая позиция очков за спиной
	private void CalcTargetStats() {
		// Resets only after a full chest of 8 attempts; the score itself survives through
		// ResetStats(false).
		if (TargetAttempt == 8) {
			TargetAttempt = 0;
		}
		ResetStats(false);
	}

	#region RECORD

	public void ShootEndlessRecord() {
		recordShootCameraControl.PrepareCamera();
		guiManager.SetRecordText(playerData.endlessTotalObjects, false);
		screenShooter.TakeScreenshoot(false);
		guiManager.SetNewRecord();
	}

	/// <summary>
	/// In Endless, shares less than 30 minutes apart earn no reward. The timestamp is updated even
	/// when the reward is refused, so a second call straight after returns false. Other modes
	/// always return true and leave the timestamp alone.
	/// </summary>
	public bool NeedShareReward() {
		// Если режим равен Endless, то
		bool shareReward = true;
		if (GetGeneratorMode() == GameMode.Endless) {
			// Если время, прошедшее с момента последнего обновления рекорда, меньше чем player data значение, то
			if ((DateTime.UtcNow - playerData.lastEndlessNewRecordShare).TotalMinutes < 30) {
				shareReward = false;
			}
			playerData.lastEndlessNewRecordShare = DateTime.UtcNow;
		}
		return shareReward;
	}
	#endregion

	// Disable ClickDetector on menu
	// Enable ClickDetector on Gameplay
	private void SetClickDetector(bool value = true) {
		clickDetector.SetActive(value);
	}

	public void ClickDetectorPointerDown() {
		if (generator.mode == GameMode.Trees) {
			droneControl.DroneStart();
		}
	}

	public void SetLanguage(string language) {
		// If low memory, reinitialize LanguageManager
		if (languageManager == null) {
			languageManager = ServiceProvider.LanguageManager;
		}
		languageManager.SetLanguage(language);
	}

	// Return true - if INTERNET CONNECTION IS AVALIABLE or false - if us haven't internet connection
	public bool IsInternetAvaliable() {
		bool isInternetAvaliable = true;
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			isInternetAvaliable = false;
		}
		return isInternetAvaliable;
	}

	/// <summary>
	/// Menu calls this to retry a new-version pop-up that NeedNewVersion had to defer.
	/// </summary>
	private void IsNeedNewVersionPopUp() {
		if (needNewVersion && (GetGuiState() == GuiState.GamePlay) &&
			!guiManager.IsAnyModalWindowOpened() && !playerData.newModsTutor) {
			guiManager.SetNewVersionPopUp();
			needNewVersion = false;
		}
	}

	/// <summary>
	/// Shows the pop-up now only during plain gameplay with no modal open and the tutorial done;
	/// otherwise it sets the flag for later.
	/// </summary>
	public void NeedNewVersion() {
		if ((GetGuiState() == GuiState.GamePlay) && !guiManager.IsAnyModalWindowOpened() && !playerData.newModsTutor) {
			guiManager.SetNewVersionPopUp();
		} else {
			needNewVersion = true;
		}
	}

	private void IsNeedCloudRestorePopUp() {
		if (NeedCloudRestore && (GetGuiState() == GuiState.GamePlay) &&
			!guiManager.IsAnyModalWindowOpened() && !playerData.newModsTutor) {
			guiManager.CloudSaveRestorePopUp();
			NeedCloudRestore = false;
		}
	}

	/// <summary>
	/// Follows the same defer-or-show rule as NeedNewVersion. The last tutorial step in NextTutor
	/// also consumes this flag.
	/// </summary>
	public void NeedCloudRestorePopUp() {
		if ((GetGuiState() == GuiState.GamePlay) && !guiManager.IsAnyModalWindowOpened() && !playerData.newModsTutor) {
			guiManager.CloudSaveRestorePopUp();
		} else {
			NeedCloudRestore = true;
		}
	}

	public void FightModeStartTimer() {
		fightGeneration.FightModeStartTimer();
	}

	public void ActivateFightMode() {
		playerDataU4.fightLevelUnlocked = true;
		if (GetGeneratorMode() == GameMode.Fight) {
			guiManager.FightModeActivate();
		}
	}

	public bool IsFightLevelUnlocked() {
		return playerDataU4.fightLevelUnlocked;
	}

	private void OnGamePlayStarted() {
		if (GetGeneratorMode() == GameMode.Fight) {
			guiManager.FightModeBossMessageActivate(true);
		}
	}

	public void FullRecordTakeScreenshoot(int stats) {
		recordShootCameraControl.PrepareCamera();
		guiManager.SetRecordText(stats, true);
		screenShooter.TakeScreenshoot(true);
	}

	private void CheckWeaponMaterial() {
		SetCurWeaponMaterial(ref standartMaterial);
	}

	/// <summary>
	/// Only the renderers in curWeaponSwapedRenderers change, so other parts of the weapon keep
	/// their own materials.
	/// </summary>
	private void SetCurWeaponMaterial(ref Material material) {
		foreach (var renderer in curWeaponSwapedRenderers) {
			renderer.material = material;
		}
	}

	/// <summary>
	/// ChangeWeapon raises onSetWeapon whenever the game is not in the menu, so this runs after
	/// each such swap. Race keeps its stats so the level progress survives the knife change.
	/// </summary>
	private void SetWeapon() {
		StopAllCoroutines();
		StopCombobarsCoroutine();
		CheckWeaponMaterial();
		if (generator.mode != GameMode.Race) {
			SaveStats();
			ResetStats();
		}
		generator.RespawnGenerator();
		if (generator.mode == GameMode.Target) {
			guiManager.PrepareTargetAttemt();
		}
		gameState = GameState.GamePlay;
	}

	/// <summary>
	/// Inside Race gameplay curWeaponId is left alone, so SwitchMode can put back the weapon chosen
	/// outside Race. A ratio or weight of None keeps the previous multiplier or damage.
	/// </summary>
	private void ChangeWeapon(int index, CoinsRatio ratio = CoinsRatio.None, Weight weight = Weight.None) {
		// Если не в режиме Race или в гейм плей, то установи id оружия
		if (generator.mode != GameMode.Race || GetGuiState() != GuiState.GamePlay) {
			curWeaponId = index;
		}
		switch (ratio) {
			case CoinsRatio.x2: coinsMultiplier = 2; break;
			case CoinsRatio.x1: coinsMultiplier = 1; break;
			case CoinsRatio.x3: coinsMultiplier = 3; break;
		}
		switch (weight) {
			case Weight.M: weightDamage = 2; break;
			case Weight.L: weightDamage = 1; break;
			case Weight.H: weightDamage = 3; break;
		}

		// The old weapon is hidden before the reference moves to the new one.
		if (curWeapon != null) {
			curWeapon.gameObject.SetActive(false);
		}
		curWeapon = weapons[index];
		curWeaponRig = curWeapon.GetComponent<Rigidbody>();
		curWeaponRender = curWeapon.GetComponent<Renderer>();
		curWeaponKnifecontrol = curWeapon.GetComponent<KnifeControl>();
		// Child 5 of every weapon prefab is taken to be its golden rush particle object.
		curGoldenRushParticlesGo = curWeapon.GetChild(5).gameObject;
		
		curWeaponSwapedRenderers.Clear();
		curWeaponSwapedRenderers.Add(curWeaponRender);

		// Outside the menu, activate the new weapon right away
		if (gameState != GameState.Menu) {
			curWeapon.gameObject.SetActive(true);
			
			EventManager.SetWeapon();
		}

		// The record photo flagged by a Race stick is taken here, once the new weapon is in place.
		if (needTakeScreenShot) {
			screenShooter.TakeScreenshoot(true);
			takedPhoto = true;
			needTakeScreenShot = false;
		}
	}

	// Generation handles it
	private void PrepareWeapon(Transform tr) {
		curWeapon.gameObject.SetActive(true);
		GameMode mode = GetGeneratorMode();
		int additionalSetRot = mode == GameMode.Trees ? -90 : 0;
		curWeaponKnifecontrol.SpawnAtPlatform(tr, additionalSetRot);
		if (mode == GameMode.Fight) {
			SaveStats();
			ResetStats();
			fightPositionCounter.Restart();
			pointsControl.ResetPoints(false);
			soundController.PlayFightTheme(false);
		} else if (mode == GameMode.Boom) {
			SaveStats();
			if (BoomAttempt == 0) {
				curWeapon.gameObject.SetActive(false);
			}
		}
		StopCombobarsCoroutine();
		CheckWeaponMaterial();
	}

	public Transform[] GetAllWeapons() {
		return weapons;
	}

	public Transform GetCurrentWeapons() {
		return curWeapon;
	}

	public int GetAllWeaponsCount() {
		return weapons.Length;
	}

	public float GetKnifePositionX() {
		return curWeapon.position.x;
	}

	public float GetKnifePositionY() {
		return curWeapon.position.y;
	}

	public float GetKnifeVelocityY()
	{
		return curWeaponRig.velocity.y;
	}

	public int GetKnifeCoinsMultiplier() {
		return coinsMultiplier;
	}

	public int GetProfessionalClubCoinsMultiplier() {
		return ProfessionalClubActivated ? 3 : 1;
	}

	public int GetKnifeWeightDamage() {
		return weightDamage;
	}

	public KnifeControl GetCurrentKnifeControl() {
		return curWeaponKnifecontrol;
	}

	/// <summary>
	/// Locks the current Race level as the floor that RaceWeaponIndex cannot go below, and charges
	/// GetRaceWeaponSaveCost.
	/// </summary>
	public void SaveRaceWeaponIndex() {
		playerDataU2.raceWeaponSaveIndex = RaceWeaponIndex;
		SpendMoney(GetRaceWeaponSaveCost());
		raceSaveKnifeControl.Hide();
		Singleton<DailyQuestsControl>.Instance.RaceSave();
	}

	public Rigidbody GetCurrentKnifeRig() {
		return curWeaponRig;
	}

	/// <summary>
	/// The cost is index * index * 100: index 5 gives 5 * 1000 * 0.5 = 2500, index 1 gives 100 and
	/// index 0 is free.
	/// </summary>
	public int GetRaceWeaponSaveCost() {
		return (int)(RaceWeaponIndex * 1000 * (RaceWeaponIndex * 0.1f));
	}

	/// <summary>
	/// Only Race, Trees and Boom scale the force. The z component is always dropped.
	/// </summary>
	public Vector3 GetAdaptiveForce(ref Vector3 force) {
		float adaptiveRatio = 1;
		switch (generator.mode) {
			case GameMode.Race:
				adaptiveRatio = raceAdaptiveRatio;
				break;
			case GameMode.Trees:
				adaptiveRatio = treesAdaptiveRatio;
				break;
			case GameMode.Boom:
				adaptiveRatio = boomAdaptiveRatio;
				break;
		}
		return new Vector3(force.x * adaptiveRatio, force.y * adaptiveRatio, 0);
	}

	// Revive game (continue game) in Trees
	private void Revive() {
		StopAntiBugRestart();

		StopAllCoroutines();

		// Prevent multi call bug
		if (gameState == GameState.Menu) {
			return;
		}

		guiManager.ChangeState(GuiState.GamePlay);
		gameState = GameState.GamePlay;
		guiManager.SetCurrentText(string.Empty); //(только для медитации)
		guiManager.ResetSmile();
		SetIdleTutor();
	}

	private void ReviveToReward() {
		guiManager.SetPopUpRevive();
	}

	/// <summary>
	/// A finished video runs ReviveReward, which puts the knife back at the last Trees stick pose
	/// and counts the revive.
	/// </summary>
	public void ButtonReviveYes() {
		SoundManager.Play("guiTap");
		ShowRewardedVideo(ReviveReward, "ReviveVideo");
	}

	private void ReviveReward() {
		guiManager.SetPopUpRevive(false);
		curWeapon.position = lastKnifePos;
		curWeapon.rotation = lastKnifeRot;
		EventManager.KnifeRevive();
		reviveCount++;
	}

	public void ButtonReviveNo() {
		SoundManager.Play("guiTap");
		guiManager.SetPopUpRevive(false);
		EventManager.Restart();
	}

	/// <summary>
	/// Marks every tutorial step done and unlocks Fight.
	/// </summary>
	public void RestoreSetTutorComplete() {
		playerData.mediationTutor = false;
		playerData.endlessTutor = false;
		playerData.treesTutor = false;
		playerData.targetTutor = false;
		playerData.buyNewKnifeTutor = false;
		playerData.collectComboTutor = false;
		playerData.nextTapTutor = false;
		playerData.fullTutor = false;
		playerData.shopFirstTutor = false;
		playerData.shopSecondTutor = false;
		playerData.shopThirdTutor = false;
		playerData.newModsTutor = false;
		playerData.gotoNextModsTutor = false;
		playerData.swipeTutor = false;
		playerData.firstSwipeKnife = false;
		playerDataU2.raceTutor = false;
		playerDataU4.fightLevelUnlocked = true;
		playerDataU4.updateInfoVersion = 2;
	}

	/// <summary>
	/// Each call advances at most one tutorial step, in order: combo collection, buying a knife,
	/// three shop steps, new modes, then the final next-tap step. After the final step, the third
	/// Endless stick during play shows the next-tap hint once.
	/// </summary>
	public void NextTutor(bool buyNewKnife = false) {
		if (!playerData.nextTapTutor && !endlessViewTutor) {
			return;
		}
		GameMode mode = GetGeneratorMode();
		if (mode == GameMode.Meditation && playerData.collectComboTutor && (GetGuiState() == GuiState.GamePlay)) {
			guiManager.SetTutor("full2", true);
			playerData.collectComboTutor = false;
			Singleton<FirebaseAnalyticsControl>.Instance.TutorialEvent(1);
		} else if (mode == GameMode.Meditation && playerData.buyNewKnifeTutor &&
				   (GetGuiState() == GuiState.GamePlay) && buyNewKnife) {
			guiManager.SetTutor("full3", true);
			guiManager.SetTutorButtons(1);
			playerData.buyNewKnifeTutor = false;
			Singleton<FirebaseAnalyticsControl>.Instance.TutorialEvent(2);
		} else if (playerData.shopFirstTutor && !playerData.buyNewKnifeTutor &&
				   (GetGuiState() == GuiState.Weapons)) {
			guiManager.SetTutor("full4", true);
			playerData.shopFirstTutor = false;
			Singleton<FirebaseAnalyticsControl>.Instance.TutorialEvent(3);
		} else if (playerData.shopSecondTutor && !playerData.shopFirstTutor &&
				   (GetGuiState() == GuiState.Weapons)) {
			guiManager.SetTutor("full5", true);
			playerData.shopSecondTutor = false;
			Singleton<FirebaseAnalyticsControl>.Instance.TutorialEvent(4);
		} else if (playerData.shopThirdTutor && !playerData.shopSecondTutor &&
				   (GetGuiState() == GuiState.Weapons)) {
			guiManager.SetTutor("full5.5", true);
			playerData.shopThirdTutor = false;
			Singleton<FirebaseAnalyticsControl>.Instance.TutorialEvent(5);
		} else if (playerData.newModsTutor && (GetGuiState() == GuiState.GamePlay) && !playerData.shopThirdTutor) {
			guiManager.SetTutor("full6", true);
			guiManager.SetTutorButtons(2);
			playerData.newModsTutor = false;
			playerData.swipeTutor = false;
			needSendFirstSwitchModeEvent = true;
			adsManager.ActivateADS();
			Singleton<FirebaseAnalyticsControl>.Instance.TutorialEvent(6);
			Singleton<CrossPromoControl>.Instance.CheckNeedSetPromoKnife();
		} else if (!playerData.nextTapTutor || playerData.newModsTutor || (GetGuiState() != GuiState.GamePlay)) {
			if (endlessViewTutor && !playerData.nextTapTutor && (GetGuiState() == GuiState.GamePlay)) {
				if (mode == GameMode.Endless) {
					countToNextTapTutor++;
					if (countToNextTapTutor == 3) {
						guiManager.SetTutor("nextTap", true);
						endlessViewTutor = false;
					}
				}
			}
		} else {
			playerData.nextTapTutor = false;
			endlessViewTutor = true;
			// ! обучение в аналитике за это принимается как 7-й шаг, хотя по факту только 5
			Singleton<FirebaseAnalyticsControl>.Instance.TutorialEvent(7);
			Singleton<AnalyticsManager>.Instance.TrackTutorialCompleteAdjust();
			Singleton<AnalyticsManager>.Instance.TrackIosDeviceAdjust();
			if (NeedCloudRestore) {
				DisableTutor();
				guiManager.CloudSaveRestorePopUp();
				NeedCloudRestore = false;
			}
			// The mode buttons are only shown when no modal or new-record screen would cover them.
			if (!guiManager.IsAnyModalWindowOpened() && !guiManager.IsNewRecordActive()) {
				// Текст/кнопки "ПЕРЕХОДИ / БУДЕШЬ..." ВКЛЮЧАЮТСЯ
				guiManager.SetTutorButtons(3);
			}
		}
	}

	// Обучение. Skip
	public void SkipTutor() {
		DisableTutor();
	}

	private void DisableModsTapTutor() {
		if (playerData.buyNewKnifeTutor) {
			playerData.buyNewKnifeTutor = false;
		}
	}

	public void DisableNextTapTutor() {
		DisableTutor();
		playerData.nextTapTutor = false;
	}

	// Visual effect react on fullTutor
	private void FullTutor() {
		if (!playerData.fullTutor) {
			return;
		}
		playerData.fullTutor = false;
	}

	// Included on Gameplay state
	private void Tutor() {
		// Если один из этих режимов активирован, то 
		if (playerData.endlessTutor || playerData.mediationTutor || playerData.treesTutor
			|| playerData.targetTutor || playerDataU2.raceTutor) {
			// Если "ПОЛНОЕ ОБУЧЕНИЕ" активирован в BuyNewMods и OpenShop TRUE, то
			if (playerData.swipeTutor && playerData.shopThirdTutor) {
				guiManager.SetTutor("full1", true);
			}
			else if (playerData.newModsTutor && !playerData.shopThirdTutor) {
				guiManager.SetTutor("lockMediation", true);
			}
			else {
				GameMode mode = generator.mode;
				string key = "default";
				switch (mode) {
					case GameMode.Endless:
						if (playerData.endlessTutor) {
							// Обучение в Arcade режиме (кнопки "вправо-влево" и буст-калькулитор), активируется единожды
							key = "endless";
						}
						break;
					case GameMode.Meditation:
						if (playerData.mediationTutor) {
							// Обучение в Zen режиме, активируется единожды
							key = "mediation";
						}
						break;
					case GameMode.Trees:
						if (playerData.treesTutor) {
							// Обучение в Trees режиме, активируется единожды
							key = "trees";
						}
						break;
					case GameMode.Target:
						if (playerData.targetTutor) {
							// Обучение в Target режиме, активируется единожды
							key = "target";
						}
						break;
					case GameMode.Race:
						if (playerDataU2.raceTutor) {
							// Обучение в Race режиме, активируется единожды
							key = "race";
						}
						break;
				}
				guiManager.SetTutor(key, true);
			}
		}
		else {
			guiManager.SetTutor(string.Empty, false);
		}
	}

	// Проверить состояние переменной и активировать экран следующего режима при вбрасывании
	private void NextModeTutor() {
		// Asks the Android activity for an interstitial on every game over, before any tutorial
		// check, unless no-ads is bought or held through a subscription.
		if (!IsNoAdsPurchased()) {
			CallActivity("showInters");
		}
		if (!playerData.gotoNextModsTutor) {
			return;
		}
		// The counter only moves on game overs in plain gameplay after the new-modes tutorial is
		// done.
		if (playerData.newModsTutor || guiManager.GetCurrentGuiState() != GuiState.GamePlay ||
			guiManager.IsAnyModalWindowOpened() || guiManager.IsNewRecordActive()) {
			return;
		}
		countToGoNextModeTutor++;
		// The hint is cleared on the 3rd, 6th and 9th game over; after the 10th it ends and the
		// counter starts over.
		if (countToGoNextModeTutor == 3 || countToGoNextModeTutor == 6 || countToGoNextModeTutor == 9) {
			guiManager.SetTutor(string.Empty, false);
		} else if (countToGoNextModeTutor > 9) {
			playerData.gotoNextModsTutor = false;
			countToGoNextModeTutor = 0;
		}
	}

	/// <summary>
	/// Restarts the idle timer, so each stick, restart or switch gives the player another full
	/// idleTutorPause.
	/// </summary>
	private void SetIdleTutor() {
		if (playerData.newModsTutor) {
			return;
		}
		StopIdleTutor();
		idleTutorCoroutine = StartCoroutine(IdleTutor());
	}

	private void StopIdleTutor() {
		if (idleTutorCoroutine != null) {
			StopCoroutine(idleTutorCoroutine);
		}
	}

	/// <summary>
	/// After the pause, if the player is outside plain gameplay, the timer restarts. Otherwise the
	/// current mode's tutorial flag is set again, the hint shows, and DisableTutor is hooked to the
	/// next swipe.
	/// </summary>
	private IEnumerator IdleTutor() {
		yield return waitIdleTutor;
		// ЕСЛИ состояние игры меню или открыто окончательное меню или потерь нету
		if (guiManager.GetCurrentGuiState() != GuiState.GamePlay ||
			guiManager.IsAnyModalWindowOpened() || guiManager.IsNewRecordActive()) {
			SetIdleTutor();
			yield break;
		}

		switch (generator.mode) {
			case GameMode.Endless:
				if (playerData.endlessTutor) {
					yield break;
				}
				playerData.endlessTutor = true;
				break;
			case GameMode.Meditation:
				if (playerData.mediationTutor) {
					yield break;
				}
				playerData.mediationTutor = true;
				break;
			case GameMode.Trees:
				if (playerData.treesTutor) {
					yield break;
				}
				playerData.treesTutor = true;
				break;
			case GameMode.Target:
				if (playerData.targetTutor) {
					yield break;
				}
				playerData.targetTutor = true;
				break;
			case GameMode.Race:
				if (playerDataU2.raceTutor) {
					yield break;
				}
				playerDataU2.raceTutor = true;
				break;
		}

		//Добавляем делегат в event ранее указанного режима для отключения обучения в случае броска ножа
		EventManager.onKnifeSwiped += DisableTutor;
		Tutor();
	}

	/// <summary>
	/// This overload matches the onKnifeSwiped delegate so IdleTutor can subscribe it.
	/// </summary>
	private void DisableTutor(ref float value) {
		DisableTutor();
	}
	
	// ЕСЛИ не запущен "НОВЫЙ МОД" Состояние переменных обучения меняется на "пустое" и состояние обучения/подсказки выставляется пустое
	public void DisableTutor() {
		if (playerData.newModsTutor) {
			guiManager.SetTutor("lockDefault", true);
			return;
		} else {
			guiManager.SetTutor(string.Empty, false);
		}
		StopIdleTutor();
		switch (generator.mode) {
			case GameMode.Endless:
				playerData.endlessTutor = false;
				break;
			case GameMode.Meditation:
				playerData.mediationTutor = false;
				break;
			case GameMode.Trees:
				playerData.treesTutor = false;
				break;
			case GameMode.Target:
				playerData.targetTutor = false;
				break;
			case GameMode.Race:
				playerDataU2.raceTutor = false;
				break;
		}
		if (!playerData.endlessTutor && !playerData.mediationTutor && !playerData.treesTutor
			&& !playerData.targetTutor && !playerDataU2.raceTutor) {
			EventManager.onKnifeSwiped -= DisableTutor;
		}
	}

	/// <summary>
	/// The watchdog started on each swipe ends the run after 4 seconds unless a stick, Menu,
	/// Restart, Revive or GameOver stops it first.
	/// </summary>
	private void StartAntiBugRestart() {
		StopAntiBugRestart();
		antiBugCoroutine = StartCoroutine(AntiBug());
	}

	private void StopAntiBugRestart() {
		if (antiBugCoroutine != null) {
			StopCoroutine(antiBugCoroutine);
		}
	}

	private IEnumerator AntiBug() {
		yield return wait4s;
		Collider collider = new Collider();
		EventManager.GameOver(ref collider);
	}

	/// <summary>
	/// adsCD counts mode switches down. At 1 the interstitial is cached, and at 0 it is shown and
	/// the countdown resets. Starting from 4 (10 visits or fewer), the ad comes on the 5th switch;
	/// starting from 2, on every 3rd.
	/// </summary>
	public void ShowAds() {
		if (IsNoAdsPurchased() || playerData.gotoNextModsTutor) {
			return;
		}
		if (adsCD == 1) {
			adsManager.CacheInterstitial();
		}
		if (adsCD == 0) {
			SetAdsCD();
			DisableTutor();
			if (adsManager.IsInterstitialLoaded()) {
				ShowInterstitial("ChangeModsVideo");
			}

		} else {
			adsCD--;
		}
	}

	private void SetAdsCD() {
		adsCD = playerData.gameVisit <= 10 ? 4 : 2;
	}

	public void ShowNoadsPopUp() {
		guiManager.SetNoAdsPopUp();
	}

	/// <summary>
	/// The shop's watch-ads button only changes while the weapons screen is open; the other two
	/// buttons change every time.
	/// </summary>
	public void RewardedVideoLoaded(bool available) {
		gachaControl.SetSkipButtonYes(available);
		if (guiManager.GetCurrentGuiState() == GuiState.Weapons) {
			shopManager.SetWatchAdsButtonActive(available);
		}
		goldenShopControl.SetButtonGetCoinsRewardInteractable(available);
	}

	/// <summary>
	/// A purchase made during Fight or Boom gameplay also continues the run through the mode's
	/// continue button.
	/// </summary>
	public void NoAdsPurchased() {
		playerData.noAds = true;
		DisableBanner();
		guiManager.InitAdsButtons();
		guiManager.ButtonCloseNoAdsPopUp();
		SavePlayerData();
		if (GetGeneratorMode() == GameMode.Fight &&
			gameState == GameState.GamePlay) {
			fightGeneration.ButtonContinueYes();
		}
		else if (GetGeneratorMode() == GameMode.Boom &&
			gameState == GameState.GamePlay) {
			boomGeneration.ButtonContinueYes();
		}
		else if (!playerData.newModsTutor) {
			goldenShopControl.SetPopupBuyComplete();
		}
	}

	public void DisableBanner() {
		adsManager.OffBanner();
	}

	public void StarterPackPurchased() {
		playerData.starterPack = true;
		SetMoney(5000);
		shopManager.GetVideoCostWeapons();
	}

	/// <summary>
	/// Both branches wait in SubscriptionCoroutine until Start has run, so store callbacks arriving
	/// early still work.
	/// </summary>
	public void Premium(bool activate = true) {
		if (activate) {
			StartCoroutine(SubscriptionCoroutine(PremiumActivate));
		} else {
			StartCoroutine(SubscriptionCoroutine(PremiumDeactivate));
		}
	}

	private void PremiumActivate() {
		DisableBanner();
		shopManager.GetPremiumWeapons();
		premiumActivated = true;
		playerDataU8.premiumWasActivated = true;
		subscriptionControl.SubscriptionComplete();
		CheckPremiumDailyReward();
		guiManager.InitAdsButtons();
	}

	private void PremiumDeactivate() {
		shopManager.LockPremiumWeapons();
		premiumActivated = false;
		if (SubscriptionStart) {
			guiManager.ShowSubscriptionStartPopUp();
		}
	}

	/// <summary>
	/// Days &gt; 0 requires at least 24 hours since the last award, not a new calendar day.
	/// </summary>
	private void CheckPremiumDailyReward() {
		if (!PremiumActivated || playerData.swipeTutor) {
			return;
		}
		if ((DateTime.Now - (DateTime)playerDataU8.awardingSubscriptionTime).Days > 0) {
			playerDataU8.awardingSubscriptionTime = (JsonDateTime)DateTime.Now;
			subscriptionControl.SetPremiumDailyRewardNotify();
		}
	}

	/// <summary>
	/// Counts game overs that pass the remote-config gates. The pop-up opens exactly on the 15th;
	/// nothing resets the counter, so it fires at most once per app run.
	/// </summary>
	public void CheckNeedSubscriptionPopUp() {
		if (playerData.gotoNextModsTutor || GetGeneratorMode() == GameMode.Fight ||
			(playerDataU9.isMadeIAP && !SubscriptionForGoodUsers) || !Subscription15Losing) {
			return;
		}
		subscriptionTargetPopUpCount++;
		int losingsForPopUp = 15;
		if (subscriptionTargetPopUpCount == losingsForPopUp) {
			subscriptionControl.SetPopUpFullSubscription();
			if (losingsForPopUp == 15) {
				Singleton<PremiumMembershipPlacements>.Instance.SetPlacement(PremiumMembershipPlacement.PremiumMembership15Losing);
			}
			else if (losingsForPopUp == 30) {
				Singleton<PremiumMembershipPlacements>.Instance.SetPlacement(PremiumMembershipPlacement.PremiumMembership30Losing);
			}
			else if (losingsForPopUp == 45) {
				Singleton<PremiumMembershipPlacements>.Instance.SetPlacement(PremiumMembershipPlacement.PremiumMembership45Losing);
			}
		}
	}

	public void ProfessionalClub(bool activate = true) {
		if (activate) {
			StartCoroutine(SubscriptionCoroutine(ProfessionalClubActivate));
		} else {
			StartCoroutine(SubscriptionCoroutine(ProfessionalClubDeactivate));
		}
	}

	private void ProfessionalClubActivate() {
		DisableBanner();
		shopManager.GetProfessionalClubWeapons();
		professionalClubActivated = true;
		playerDataU5.anySubscriptionWasActivated = true;
		subscriptionControl.SubscriptionComplete();
		guiManager.InitAdsButtons();
	}

	private void ProfessionalClubDeactivate() {
		shopManager.LockProfessionalClubWeapons();
		professionalClubActivated = false;
	}

	/// <summary>
	/// Polls once per frame until gameManagerInited is set in Start, then runs the action.
	/// </summary>
	private IEnumerator SubscriptionCoroutine(Action action) {
		while (!gameManagerInited) {
			yield return null;
		}
		action.Invoke();
	}

	public void ShowSubscriptionStartFullPopUp() {
		subscriptionControl.SetPopUpSubscription();
		Singleton<PremiumMembershipPlacements>.Instance.SetPlacement(PremiumMembershipPlacement.PremiumMembershipStart);
	}

	public void SetPurchasedCoins(int coins) {
		if (coins == 0) {
			return;
		}
		playerData.purchasedCoins += coins;
		SetMoney(coins);
		SavePlayerData();
		SaveInCloud();
	}

	/// <summary>
	/// Compares a purchased-coin total with the local one and grants only the difference: 500
	/// against a local 300 grants 200. A lower total is clamped to 0, which SetPurchasedCoins
	/// ignores.
	/// </summary>
	public void CheckCoinsPurchased(int coins) {
		if (coins != playerData.purchasedCoins) {
			int trueValue = coins - playerData.purchasedCoins;
			trueValue = (int)Mathf.Clamp(trueValue, 0, float.MaxValue);
			SetPurchasedCoins(trueValue);
		}
	}

	/// <summary>
	/// This check also writes state. Once the pause since the last video has passed, the quota
	/// refills to RewardedVideoPortion; with a portion of 3, three videos reach 0 and start a
	/// RewardedVideoPauseMinutes pause.
	/// </summary>
	public bool CheckVideoLimit() {
		if (RewardedVideoPortion == 0) {
			return true;
		}
		bool canShowRewardedVideo = false;
		// Если с последнего просмотра прошло не меньше nextRewardVideoWatchingMinutes минут, то
		if ((DateTime.UtcNow - playerDataU2.lastRewardVideoWatching).TotalMinutes >= playerDataU2.nextRewardVideoWatchingMinutes) {
			// Переписать playerDataU2.rewardVideoWatchingCount на RewardedVideoPortion
			playerDataU2.rewardVideoWatchingCount = RewardedVideoPortion;
		}
		// Если playerDataU2.rewardVideoWatchingCount больше 0, то
		if (playerDataU2.rewardVideoWatchingCount > 0) {
			// Отобразить rewarded видео
			canShowRewardedVideo = true;
		}
		return canShowRewardedVideo;
	}

	public bool IsStarterPackPurchase() {
		return playerData.starterPack;
	}

	public bool IsNoAdsPurchased() {
		return playerData.noAds || ProfessionalClubActivated || PremiumActivated;
	}

	/// <summary>
	/// LockPause and showAds stop the next pause and focus gain from opening the pause menu or
	/// another ad. The quota and counters are updated when the video is requested, before
	/// adsManager runs the callback.
	/// </summary>
	public void ShowRewardedVideo(Action callback, string placement) {
		LockPause = true;
		showAds = true;
		adsManager.ShowRewardVideo(callback, placement);
		playerDataU2.lastRewardVideoWatching = DateTime.UtcNow;
		playerDataU2.rewardVideoWatchingCount--;
		sessionWatchedRewardedVideo++;
		if (playerDataU2.rewardVideoWatchingCount == 0) {
			playerDataU2.nextRewardVideoWatchingMinutes = RewardedVideoPauseMinutes;
		}
		if (playerData.gameVisit == 1 && sessionWatchedRewardedVideo == 2) {
			Singleton<AnalyticsManager>.Instance.TrackRewardedVideoSessionTarget();
		}
		Singleton<AnalyticsManager>.Instance.TrackWatchRewardedVideoAdjust();
	}

	/// <summary>
	/// Asks the cached Android activity through JNI whether a video ad is ready.
	/// </summary>
	public bool IsRewardedVideoLoaded() {
		return currentActivity.Call<bool>("hasVideoAds");
	}

	/// <summary>
	/// The second interstitial of the session also opens the no-ads pop-up.
	/// </summary>
	public void ShowInterstitial(string placement) {
		if (adsManager.IsInterstitialLoaded()) {
			LockPause = true;
			showAds = true;
			sessinWatchedInterstitial++;
			adsManager.ShowInterstitial(placement);
			if (sessinWatchedInterstitial == 2) {
				ShowNoadsPopUp();
			}
		}
	}

	public void CacheInterstitial() {
		if (!adsManager.IsInterstitialLoaded()) {
			adsManager.CacheInterstitial();
		}
	}

	public void ShowOfferwall() {
		adsManager.ShowOfferwall();
	}

	public bool IsOfferwallAvailable() {
		return adsManager.IsOfferwallAvailable();
	}

	public void OfferwallAvailable() {
		goldenShopControl.SetButtonGetCoinsOfferwallInteractable(true);
	}

	// Set new level range to new TV for showing ads.
	// Must have !inApp and rewarded video loaded and TV available
	public void GeneratorEndlessTVInit() {
		generator.EndlessTVInit(!IsNoAdsPurchased() && IsRewardedVideoLoaded() && CheckVideoLimit());
	}

	public void RewardedVideoClosed() {
		GetGeneratorMode();
	}

	/// <summary>
	/// After a short delay on focus gain, if the app was away longer than OnFocusAdsTime minutes,
	/// it shows an interstitial, or a rewarded video worth 1 coin when none is loaded.
	/// </summary>
	private IEnumerator CheckNeedOnFocusAds() {
		yield return wait05s;
		if (OnFocusAdsTime > 0 && !IsNoAdsPurchased()) {
			if ((DateTime.Now - LastFocusTime).TotalMinutes > OnFocusAdsTime) {
				// ПОКАЗАТЬ ВИДЕОРОЛИК
				if (adsManager.IsInterstitialLoaded()) {
					ShowInterstitial("OnFocusVideo");
				}
				else {
					ShowRewardedVideo(() => SetMoney(1), "OnFocusVideo");
				}
			}
		}
	}

	/// <summary>
	/// LastFocusTime was stamped on the last focus loss, so this measures how long the app was
	/// away.
	/// </summary>
	private void CheckNeedDailyPrizeWindow() {
		if ((DateTime.Now - LastFocusTime).TotalMinutes > onFocusDailyPrizeTime) {
			guiManager.ShowDailyPrize();
		}
	}

	private void CheckNeedOnFocusPremiumPopUp() {
		if (!SubscriptionOnFocus) {
			return;
		}
		if (OnFocusSubscriptionPopUpTime > 0 && !IsNoAdsPurchased()) {
			if ((DateTime.Now - LastFocusTime).TotalMinutes > OnFocusSubscriptionPopUpTime) {
				if (!playerData.swipeTutor && !guiManager.IsAnyModalWindowOpened()) {
					// "PREMIUM" POPUP
					subscriptionControl.SetPopUpSubscription();
					Singleton<PremiumMembershipPlacements>.Instance.SetPlacement(PremiumMembershipPlacement.PremiumMembershipOnFocus);
				}
			}
		}
	}

	/// <summary>
	/// Zero scores are not reported.
	/// </summary>
	public void PushLeadersBoards() {
		if (playerData.treesMaxHeight != 0) {
			Singleton<SocialHelper>.Instance.ReportScore((int)playerData.treesMaxHeight, GameMode.Trees);
		}
		if (playerData.endlessTotalObjects != 0) {
			Singleton<SocialHelper>.Instance.ReportScore(playerData.endlessTotalObjects, GameMode.Endless);
		}
		if (playerData.meditationMaxThrust != 0) {
			Singleton<SocialHelper>.Instance.ReportScore(playerData.meditationMaxThrust, GameMode.Meditation);
		}
		if (playerData.targetMaxCombo != 0) {
			Singleton<SocialHelper>.Instance.ReportScore(playerData.targetMaxCombo, GameMode.Target);
		}
	}

	#region LOAD & SAVE

	/// <summary>
	/// Each save object loads on its own; one that is missing or unreadable is replaced by fresh
	/// defaults and does not affect the rest. The generator parameters are applied last, so
	/// generator must already be set.
	/// </summary>
	public void LoadPlayerData() {
		dataManagerJson = new DataManager(SerializerType.Json);
		dataManagerBin = new DataManager(SerializerType.Binary);

		playerDataPath = string.Format("{0}/playerData", Application.persistentDataPath);
		// SAVE1
		if (!dataManagerJson.TryLoad(playerDataPath, "save1", out playerData)) {
			if (!dataManagerBin.TryLoad(playerDataPath, "save1", out playerData)) {
				ResetPlayerData();
			}
		}
		// SAVE2
		if (!dataManagerJson.TryLoad(playerDataPath, "save2", out playerDataU1)) {
			ResetPlayerDataU1();
		}
		// SAVE3
		if (!dataManagerJson.TryLoad(playerDataPath, "save3", out playerDataU2)) {
			ResetPlayerDataU2();
		}
		// SAVE4
		if (!dataManagerJson.TryLoad(playerDataPath, "save4", out playerDataU3)) {
			ResetPlayerDataU3();
		}
		// SAVE5
		if (!dataManagerJson.TryLoad(playerDataPath, "save5", out playerDataU4)) {
			ResetPlayerDataU4();
		}
		// SAVE6
		if (!dataManagerJson.TryLoad(playerDataPath, "save6", out playerDataU5)) {
			ResetPlayerDataU5();
		}
		// SAVE7
		if (!dataManagerJson.TryLoad(playerDataPath, "save7", out playerDataU6)) {
			ResetPlayerDataU6();
		}
		// SAVE8
		if (!dataManagerJson.TryLoad(playerDataPath, "save8", out playerDataU7)) {
			ResetPlayerDataU7();
		}
		// SAVE9
		if (!dataManagerJson.TryLoad(playerDataPath, "save9", out playerDataU8)) {
			ResetPlayerDataU8();
		}
		// SAVE10
		if (!dataManagerJson.TryLoad(playerDataPath, "save10", out playerDataU9)) {
			ResetPlayerDataU9();
		}
		// SAVE11
		if (!dataManagerJson.TryLoad(playerDataPath, "save11", out playerDataU10)) {
			ResetPlayerDataU10();
		}
		if (!dataManagerJson.TryLoad(playerDataPath, "subscriptionTrackInfo", out subscriptionTrackInfo)) {
			ResetSubscriptionTrackInfo();
		}
		if (!dataManagerJson.TryLoad(playerDataPath, "playerComplexity", out playerComplexity)) {
			ResetPlayerComplexity();
		}
		if (!dataManagerJson.TryLoad(playerDataPath, "dailyQuestsSaveData", out dailyQuestsSaveData)) {
			ResetDailyQuestsSaveData();
		}

		generator.LoadGeneratorParams(playerData, playerDataU2);
	}

	public void LoadShopData(bool force) {
		shopManager.LoadShopData(force);
	}

	public void LoadAchievementsData() {
		achivmentsManager.LoadAchivmentsData();
	}

	/// <summary>
	/// The generator's state is copied into playerData and playerDataU2 first, so the files include
	/// it.
	/// </summary>
	public void SavePlayerData() {
		generator.SaveGeneratorParams(playerData, playerDataU2);

		dataManagerJson.Save(playerDataPath, "save1", playerData);
		dataManagerJson.Save(playerDataPath, "save2", playerDataU1);
		dataManagerJson.Save(playerDataPath, "save3", playerDataU2);
		dataManagerJson.Save(playerDataPath, "save4", playerDataU3);
		dataManagerJson.Save(playerDataPath, "save5", playerDataU4);
		dataManagerJson.Save(playerDataPath, "save6", playerDataU5);
		dataManagerJson.Save(playerDataPath, "save7", playerDataU6);
		dataManagerJson.Save(playerDataPath, "save8", playerDataU7);
		dataManagerJson.Save(playerDataPath, "save9", playerDataU8);
		dataManagerJson.Save(playerDataPath, "save10", playerDataU9);
		dataManagerJson.Save(playerDataPath, "save11", playerDataU10);
		dataManagerJson.Save(playerDataPath, "subscriptionTrackInfo", subscriptionTrackInfo);
		dataManagerJson.Save(playerDataPath, "dailyQuestsSaveData", dailyQuestsSaveData);
		dataManagerJson.Save(playerDataPath, "playerComplexity", playerComplexity);

		PlayerPrefs.Save();
	}

	public void SaveInCloud() {
		firebaseStorageControl.SaveInCloud();
	}

	public void ResetAllPlayerData() {
		ResetPlayerData();
		ResetPlayerDataU1();
		ResetPlayerDataU2();
		ResetPlayerDataU3();
		ResetPlayerDataU4();
		ResetPlayerDataU5();
		ResetPlayerDataU6();
		ResetPlayerDataU7();
		ResetPlayerDataU8();
		ResetPlayerDataU9();
		ResetPlayerDataU10();
		ResetSubscriptionTrackInfo();
		ResetDailyQuestsSaveData();
		ResetPlayerComplexity();
	}

	public void ResetGeneratorData() {
		generator.ResetData();
	}

	#region RESET PLAYER DATA

	private void ResetPlayerDataU1() {
		playerDataU1 = new PlayerDataU1();
	}

	private void ResetPlayerDataU2() {
		playerDataU2 = new PlayerDataU2();
	}

	private void ResetPlayerDataU3() {
		playerDataU3 = new PlayerDataU3();
	}

	private void ResetPlayerDataU4() {
		playerDataU4 = new PlayerDataU4();
	}

	private void ResetPlayerDataU5() {
		playerDataU5 = new PlayerDataU5();
	}

	private void ResetPlayerDataU6() {
		playerDataU6 = new PlayerDataU6();
	}

	private void ResetPlayerDataU7() {
		playerDataU7 = new PlayerDataU7();
	}

	private void ResetPlayerDataU8() {
		playerDataU8 = new PlayerDataU8();
	}

	private void ResetPlayerDataU9() {
		playerDataU9 = new PlayerDataU9();
	}

	private void ResetPlayerDataU10() {
		playerDataU10 = new PlayerDataU10();
	}

	private void ResetSubscriptionTrackInfo() {
		subscriptionTrackInfo = new SubscriptionTrackInfo();
	}

	private void ResetDailyQuestsSaveData() {
		dailyQuestsSaveData = new DailyQuestsSaveData();
	}

	private void ResetPlayerComplexity() {
		playerComplexity = new PlayerComplexity();
	}

	/// <summary>
	/// The dates set to 2000-01-01 make every time-since check treat them as long past. A fresh
	/// profile has 100 coins and only the first weapon, selected. All tutorial flags start true,
	/// and swipeTutor being true makes Awake treat the data as a new install.
	/// </summary>
	private void ResetPlayerData() {
		playerData = new PlayerData();
		playerData.lastGachaSpinDate = new DateTime(2000, 1, 1);
		playerData.lastBeesFalling = new DateTime(2000, 1, 1);
		playerData.lastShopGetCoins = new DateTime(2000, 1, 1);
		playerData.lastNewSale = new DateTime(2000, 1, 1);
		playerData.lastEndlessNewRecordShare = new DateTime(2000, 1, 1);
		playerData.gachaOpenCount = 0;
		playerData.gachaWeaponsCount = 0;
		playerData.coins = 100;
		playerData.purchasedCoins = 0;
		playerData.treesMaxHeight = 0;
		playerData.treesFlagHeight = 0;
		playerData.endlessTotalObjects = 0;
		playerData.meditationMaxThrust = 0;
		playerData.targetMaxCombo = 0;
		playerData.basicWeapons = new List<int>();
		playerData.allWeapons = new List<int>();
		playerData.throws = 0;
		playerData.meditationThrows = 0;
		playerData.treesThrows = 0;
		playerData.endleesThrows = 0;
		playerData.targetThrows = 0;
		playerData.rowThrows = 0;
		playerData.gameVisit = 0;
		playerData.weaponStates = new List<ItemState>();
		playerData.weaponStates.Add(ItemState.Selected);
		playerData.weaponsNovelty = new List<bool>();
		playerData.weaponsNovelty.Add(false);
		playerData.weaponsSale = new List<bool>();
		playerData.weaponsSale.Add(false);
		playerData.weaponsAdsPrice = new List<float>();
		playerData.achivmentStates = new List<AchivmentState>();
		playerData.noAds = false;
		playerData.starterPack = false;
		playerData.weaponsPack1 = false;
		playerData.weaponsPack2 = false;
		playerData.weaponsPack3 = false;
		playerData.weaponsPack4 = false;
		playerData.weaponsPack5 = false;
		playerData.weaponsPack6 = false;
		playerData.mediationTutor = true;
		playerData.endlessTutor = true;
		playerData.treesTutor = true;
		playerData.targetTutor = true;
		playerData.buyNewKnifeTutor = true;
		playerData.collectComboTutor = true;
		playerData.nextTapTutor = true;
		playerData.fullTutor = true;
		playerData.shopFirstTutor = true;
		playerData.shopSecondTutor = true;
		playerData.shopThirdTutor = true;
		playerData.newModsTutor = true;
		playerData.gotoNextModsTutor = true;
		playerData.swipeTutor = true;
		playerData.firstSwipeKnife = true;
		playerData.lastEndlessThrustedPlatformName = string.Empty;
		playerData.activePoolEndlessPos = new List<Assets.Scripts.Utilities.SerializableVector3>();
		playerData.activePoolEndlessName = new List<string>();
		playerData.endlessGoldenBagPlatformsName = new List<string>();
		playerData.language = string.Empty;
		ResetGeneratorData();
	}

	#endregion

	/// <summary>
	/// Called from Restart: a local save at most every 10 seconds, a cloud save at most every 300.
	/// </summary>
	private void AutoSave() {
		if (Time.time - autoSaveTime > 10) {
			autoSaveTime = Time.time;
			SavePlayerData();
		}
		if (Time.time - autoCloudSaveTime > 300) {
			autoCloudSaveTime = Time.time;
			SaveInCloud();
		}
	}
	#endregion

	#region MULTIPLAYER

	/// <summary>
	/// The multiplayer flow is: StartMultiplayer asks the lobby for a game, OnConnected sends our
	/// knife, and OnStartGame builds the shared level. Turns and turn ends then arrive through
	/// OnPlayerTurn and OnPlayerEndTurn.
	/// </summary>
	public void StartMultiplayer() {
		guiManager.FadeScreen(true);
		lobbyController.FindGame();
	}

	public void OnConnected(int playerId) {
		localWeaponId = playerId;
		NetworkMessages.PlayerConnected msg = new NetworkMessages.PlayerConnected() { playerId = playerId, knifeId = curWeaponId };
		lobbyController.SendMessage(NetworkMessages.Type.PlayerConnected, msg);
	}

	public void OnStartGame(MessageBase message) {
		nowInMultiplayer = true;
		NetworkMessages.StartGame msg = (NetworkMessages.StartGame)message;
		// Both clients seed Random with the same value, so GenerateEndlessMultiplayer builds the
		// same level on each.
		UnityEngine.Random.InitState(msg.randomSeed);
		generator.GenerateEndlessMultiplayer();

		int[] selectedKnifes = msg.selectedKnifes;
		// The enemy knife is the entry that is not ours: [4, 7] with ours 4 gives 7. If both
		// picked 4, the enemy also gets 4.
		int enemyIndex = selectedKnifes[0] == curWeaponId ? selectedKnifes[1] : selectedKnifes[0];
		mpWeapon = Instantiate(weapons[enemyIndex]);
		mpWeapon.position = curWeapon.position;
		mpKnifeControl = mpWeapon.GetComponent<KnifeControl>();

		//Прячет лишние детали ножа в мультиплеере.
		mpWeapon.gameObject.layer = 12;
		foreach (Transform tr in mpWeapon.GetComponentInChildren<Transform>(true)) {
			tr.gameObject.layer = 12;
		}

		mpWeapon.gameObject.SetActive(true);

		guiManager.FadeScreen(false);
	}

	/// <summary>
	/// In multiplayer the local knife is not thrown here. The turn is sent to the lobby, and
	/// OnPlayerTurn applies a throw to whichever knife the message's player id selects.
	/// </summary>
	public void ThrowKnife(Vector3 force, int direction, float distance) {
		if (nowInMultiplayer) {
			NetworkMessages.PlayerTurnInfo msg = new NetworkMessages.PlayerTurnInfo() { playerId = localWeaponId, force = force, torque = distance, direction = direction };
			lobbyController.SendMessage(NetworkMessages.Type.PlayerTurnInfo, msg);
		} else {
			curWeaponKnifecontrol.ThrowNow(force, direction, distance);
		}
	}

	/// <summary>
	/// At the end of a turn, our knife's final pose is sent so the other client can snap its copy
	/// to it.
	/// </summary>
	public void Sync(bool isSucces) {
		if (nowInMultiplayer) {
			NetworkMessages.PlayerEndTurn msg = new NetworkMessages.PlayerEndTurn() { playerId = localWeaponId, success = isSucces, position = curWeapon.position, rotation = curWeapon.eulerAngles };
			lobbyController.SendMessage(NetworkMessages.Type.PlayerEndTurn, msg);
		}
	}

	/// <summary>
	/// Snaps the knife named by the player id to the received pose.
	/// </summary>
	public void OnPlayerEndTurn(MessageBase message) {
		NetworkMessages.PlayerEndTurn msg = (NetworkMessages.PlayerEndTurn)message;
		Transform target = msg.playerId == localWeaponId ? curWeapon : mpWeapon;
		target.position = msg.position;
		target.eulerAngles = msg.rotation;

	}

	public void OnPlayerTurn(MessageBase message) {
		NetworkMessages.PlayerTurnInfo msg = (NetworkMessages.PlayerTurnInfo)message;
		KnifeControl target = msg.playerId == localWeaponId ? curWeaponKnifecontrol : mpKnifeControl;
		target.ThrowNow(msg.force, msg.direction, msg.torque);
	}

	#endregion

	/// <summary>
	/// Called on every swipe; counts the throw in total and for the mode.
	/// </summary>
	private void SetThrows() {
		playerDataU9.allThrows++;
		switch (GetGeneratorMode()) {
			case GameMode.Endless:
				playerDataU9.arcadeThrows++;
				Singleton<FirebaseAnalyticsControl>.Instance.ArcadeModeThrowKnife();
				break;
			case GameMode.Meditation:
				playerDataU9.comboThrows++;
				Singleton<FirebaseAnalyticsControl>.Instance.ComboModeThrowKnife();
				break;
			case GameMode.Trees:
				playerDataU9.climbThrows++;
				Singleton<FirebaseAnalyticsControl>.Instance.ClimbModeThrowKnife();
				break;
			case GameMode.Target:
				playerDataU9.targetThrows++;
				Singleton<FirebaseAnalyticsControl>.Instance.TargetModeThrowKnife();
				break;
			case GameMode.Race:
				playerDataU9.raceThrows++;
				Singleton<FirebaseAnalyticsControl>.Instance.RaceModeThrowKnife();
				break;
			case GameMode.Fight:
				playerDataU9.fightThrows++;
				Singleton<FirebaseAnalyticsControl>.Instance.FightModeThrowKnife();
				break;
			case GameMode.Boom:
				playerDataU9.boomThrows++;
				Singleton<FirebaseAnalyticsControl>.Instance.BoomModeThrowKnife();
				break;
		}
	}

	private void OnApplicationQuit() {
	}

	/// <summary>
	/// LockPause is used up on the first pause: an ad that set it suppresses the pause menu once,
	/// and any pause clears it.
	/// </summary>
	private void OnApplicationPause(bool pause) {
		if (!playerDataU6.policyAgree) {
			return;
		}
		// Если приложение на паузе, то 
		if (pause) {
			// Если пауза не заблокирована в старом мире
			if (!LockPause && !playerData.swipeTutor &&
				(GetGuiState() == GuiState.GamePlay) &&
				!guiManager.IsAnyModalWindowOpened()) {
				DisableTutor();
				guiManager.SetPause();
			}
			LockPause = false;
		}
	}

	private void OnApplicationFocus(bool focus) {
		// Nothing runs before policy acceptance or while a purchase started by the user is in
		// progress.
		if (!playerDataU6.policyAgree || iAPManager.PurchaseInitializedByUser) {
			return;
		}
		// Если приложение теряет фокус, то
		if (!focus) {
			// On focus loss the game saves, pushes leaderboards and stamps LastFocusTime, which
			// the focus-gain checks measure against.
			SavePlayerData();
			PushLeadersBoards();
			LastFocusTime = DateTime.Now;
			if (!adsManager.IsInterstitialLoaded()) {
				adsManager.CacheInterstitial();
			}
		}
		// Если приложение получают фокус, то
		else {
			// A focus gain right after an ad or cross-promo video skips the on-focus ad once and
			// clears showAds.
			if (!showAds && !IsCrossPromoVideoActivated) {
				StartCoroutine(CheckNeedOnFocusAds());
			}
			else {
				showAds = false;
			}
			CheckNeedDailyPrizeWindow();
            if (GetGuiState() != GuiState.DailyPrize)
            {
				CheckNeedOnFocusPremiumPopUp();
				CheckPremiumDailyReward();
			}
		}
	}

	private void GetAdvertisingID() {
		// The id arrives through an asynchronous callback, so advertisingID stays unset until it
		// fires.
		Adjust.getGoogleAdId(delegate (string id) {
			advertisingID = id;
		});
	}

	public float GetComplexityRatio() {
		return GetModeComplexityRatio(GetGeneratorMode());
	}

	/// <summary>
	/// Returns the mode's stick counter divided by its miss counter; modes without counters return
	/// 0.
	/// </summary>
	public float GetModeComplexityRatio(GameMode mode) {
		switch (mode) {
			case GameMode.Endless:
				return playerComplexity.arcadeComplexitySticks / playerComplexity.arcadeComplexityNotSticks;
			case GameMode.Meditation:
				return playerComplexity.comboComplexitySticks / playerComplexity.comboComplexityNotSticks;
			case GameMode.Trees:
				return playerComplexity.climbComplexitySticks / playerComplexity.climbComplexityNotSticks;
			case GameMode.Target:
				return playerComplexity.targetComplexitySticks / playerComplexity.targetComplexityNotSticks;
			case GameMode.Race:
				return playerComplexity.raceComplexitySticks / playerComplexity.raceComplexityNotSticks;
			case GameMode.Fight:
				return playerComplexity.fightComplexitySticks / playerComplexity.fightComplexityNotSticks;
			case GameMode.Boom:
				return playerComplexity.boomComplexitySticks / playerComplexity.boomComplexityNotSticks;

			default:
				return 0;
		}
	}


	/// <summary>
	/// A stick adds 1 to the mode's stick counter and takes 1 from its miss counter; a miss does
	/// the reverse. Both stay within the serialized bounds: with bounds 1..10 and counters 10 and
	/// 1, another stick leaves them at 10 and 1.
	/// </summary>
	private void SetComplexity(bool stick) {
		int value = stick ? 1 : -1;
		switch (GetGeneratorMode()) {
			case GameMode.Endless:
				playerComplexity.arcadeComplexitySticks =
					Mathf.Clamp(playerComplexity.arcadeComplexitySticks + value, minComplexitySticks, maxComplexitySticks);
				playerComplexity.arcadeComplexityNotSticks =
					Mathf.Clamp(playerComplexity.arcadeComplexityNotSticks - value, minComplexitySticks, maxComplexitySticks);
				break;
			case GameMode.Meditation:
				playerComplexity.comboComplexitySticks =
					Mathf.Clamp(playerComplexity.comboComplexitySticks + value, minComplexitySticks, maxComplexitySticks);
				playerComplexity.comboComplexityNotSticks =
					(byte)Mathf.Clamp(playerComplexity.comboComplexityNotSticks - value, minComplexitySticks, maxComplexitySticks);
				break;
			case GameMode.Trees:
				playerComplexity.climbComplexitySticks =
					Mathf.Clamp(playerComplexity.climbComplexitySticks + value, minComplexitySticks, maxComplexitySticks);
				playerComplexity.climbComplexityNotSticks =
					Mathf.Clamp(playerComplexity.climbComplexityNotSticks - value, minComplexitySticks, maxComplexitySticks);
				break;
			case GameMode.Target:
				playerComplexity.targetComplexitySticks =
					Mathf.Clamp(playerComplexity.targetComplexitySticks + value, minComplexitySticks, maxComplexitySticks);
				playerComplexity.targetComplexityNotSticks =
					Mathf.Clamp(playerComplexity.targetComplexityNotSticks - value, minComplexitySticks, maxComplexitySticks);
				break;
			case GameMode.Race:
				playerComplexity.raceComplexitySticks =
					Mathf.Clamp(playerComplexity.raceComplexitySticks + value, minComplexitySticks, maxComplexitySticks);
				playerComplexity.raceComplexityNotSticks =
					Mathf.Clamp(playerComplexity.raceComplexityNotSticks - value, minComplexitySticks, maxComplexitySticks);
				break;
			case GameMode.Fight:
				playerComplexity.fightComplexitySticks =
					Mathf.Clamp(playerComplexity.fightComplexitySticks + value, minComplexitySticks, maxComplexitySticks);
				playerComplexity.fightComplexityNotSticks =
					Mathf.Clamp(playerComplexity.fightComplexityNotSticks - value, minComplexitySticks, maxComplexitySticks);
				break;
			case GameMode.Boom:
				playerComplexity.boomComplexitySticks =
					Mathf.Clamp(playerComplexity.boomComplexitySticks + value, minComplexitySticks, maxComplexitySticks);
				playerComplexity.boomComplexityNotSticks =
					Mathf.Clamp(playerComplexity.boomComplexityNotSticks - value, minComplexitySticks, maxComplexitySticks);
				break;
			default:
				break;
		}
	}

	private void CheckNeedOpenDailyQuests() {
		// Quests auto-open only once per session, after dailyQuestAutoOpenTime seconds, and not
		// during the mode tutorial.
		if (dailyQuestsAlreadyOpen || Time.time < dailyQuestAutoOpenTime || playerData.gotoNextModsTutor) {
			return;
		}
		// Any quest already rewarded today stops the auto-open; an empty quest list lets it open.
		foreach (var quest in Singleton<DailyQuestsControl>.Instance.CurrentDayQuests) {
			if (quest.rewarded) {
				return;
			}
		}
		guiManager.ButtonShowDailyQuests();
	}

	public void ShowCrossPromoVideo() {
	}


	/// <summary>
	/// Adapts the onGameOver delegate signature; the collider is not used.
	/// </summary>
	private void OnGameOverEvent(ref Collider col) {
		GameOver();
	}

	/// <summary>
	/// Looks up the activity on each call and calls the named Java method with no arguments.
	/// </summary>
	private void CallActivity(string method)
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		activity.Call(method);
	}
}
