using System;
using System.Collections;
using System.Collections.Generic;
using com.adjust.sdk;
using Scripts.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Random = UnityEngine.Random;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class GuiManager : MonoBehaviour
{
    private ShopManager shopManager;
    private AchivmentsManager achivmentsManager;
    private GachaControl gachaControl;
    private NativeShare nativeShare;
    private ParticlesManager particlesManager;
    private GameManager gameManager;
    private IAPManager iapManager;
    private CameraControl cameraControl;
    private GoldenShopControl goldenShopControl;
    private ScreenShooter screenShooter;
    private DailyPrizeControl dailyPrizeControl;
    private FirebaseStorageControl firebaseStorageControl;

    private Coroutine comboTimer;
    private Coroutine fadeScreenCoroutine;
    private float startWidthComboTimer;
    private int fadeStatus;

    private bool weaponSigned;
    private bool weaponAnimated;
    private bool achievementSigned;
    private bool achievementAnimated;
    private bool modalWindowOpened;
    private bool iphoneXsafeZone;
    private bool getGoldPopUp;

    [SerializeField] private RectTransform gamePlay;
    [SerializeField] private RectTransform menu;
    [SerializeField] private RectTransform always;
    [SerializeField] private RectTransform weapons;
    [SerializeField] private RectTransform achivments;
    [SerializeField] private RectTransform about;
    [SerializeField] private RectTransform comboTimerRect;
    [SerializeField] private RectTransform goldenShop;
    [SerializeField] private RectTransform language;
    [SerializeField] private RectTransform downButtonGroup;
    [SerializeField] private RectTransform settings;
    [SerializeField] private RectTransform dailyPrize;
    [SerializeField] private RectTransform concent;

    [SerializeField] private Image[] attemptsImages;
    [SerializeField] private Text[] attemptsNumbers;
    [SerializeField] private Text[] buttonsText;
    [SerializeField] private Text gameModeText;
    [SerializeField] private Text coinsText;
    [SerializeField] private Text bestText;
    [SerializeField] private Text bestNumber;
    [SerializeField] private Text currentNumber;
    [SerializeField] private Text currentNumberAnimCopy;
    [SerializeField] private Text currentText;
    [SerializeField] private Text arrowUpText;
    [SerializeField] private Text pricingCount;
    [SerializeField] private Text pricingCombo;
    [SerializeField] private Text pointsText;
    [SerializeField] private Text nextModeButtonText;
    [SerializeField] private Text prevModeButtonText;
    [SerializeField] private Text recordText;
    [SerializeField] private Text promoResultText;
    [SerializeField] private Text cloudResultText;
    [SerializeField] private Text agreePrivacyText;
    [SerializeField] private Text getGoldText;

    [SerializeField] private Transform prevModeButton;
    [SerializeField] private Transform nextModeButton;
    [SerializeField] private Transform rewardButton;
    [SerializeField] private Transform aboutButton;
    [SerializeField] private Transform moneyShopButton;
    [SerializeField] private Transform shareButton;
    [SerializeField] private Transform collectButton;
    [SerializeField] private Transform bagesButton;
    [SerializeField] private Transform noAdsButton;
    [SerializeField] private Transform noAdsButtonShop;
    [SerializeField] private Transform arrowUp;
    [SerializeField] private Transform droneMessage;
    [SerializeField] private Transform arrowLeft;
    [SerializeField] private Transform zenCombo;
    [SerializeField] private Transform endlessPrize;
    [SerializeField] private Transform targetChest;
    [SerializeField] private Transform raceLives;
    [SerializeField] private Transform popUpReviveToReward;
    [SerializeField] private Transform popUpRestoreComplete;
    [SerializeField] private Transform endlessTakeShoot;
    [SerializeField] private Transform popUpNoConnection;
    [SerializeField] private Transform popUpNewVersion;
    [SerializeField] private Transform shop3dIcon;
    [SerializeField] private Transform popUpPromoCode;
    [SerializeField] private Transform popUpCloudSave;
    [SerializeField] private Transform popUpRestoreCloudSave;
    [SerializeField] private Transform endlessMultiPlayer;
    [SerializeField] private Transform raceSaveKnife;
    [SerializeField] private Transform raceTutor;
    [SerializeField] private Transform updateInfo;
    [SerializeField] private Transform leadersButton;
    [SerializeField] private Transform fightBossMessage;
    [SerializeField] private Transform fightPosition;
    [SerializeField] private Transform boomAttempt;

    [SerializeField] private Image weaponsButtonImage;
    [SerializeField] private Image achievementsButtonImage;
    [SerializeField] private Image fadeImage;
    [SerializeField] private Image smileImage;
    [SerializeField] private Image dailyGiftShareImage;
    [SerializeField] private Image newRecordShareImage;

    [SerializeField] private Color activeColor;
    [SerializeField] private Color nonActiveColor;
    [SerializeField] private Color bestColorDefault;
    [SerializeField] private Color bestColorFight;

    [SerializeField] private Animator signWeaponsAnim;
    [SerializeField] private Animator signAchivmentsAnim;
    [SerializeField] private Animator buttonWeaponsAnim;
    [SerializeField] private Animator buttonAchivmentsAnim;
    [SerializeField] private Animator coinsAnim;
    [SerializeField] private Animator turnCountAnim;
    [SerializeField] private Animator arrowUpAnim;
    [SerializeField] private Animator tutorAnim;
    [SerializeField] private Animator pricingAnim;
    [SerializeField] private Animator comboTimerAnim;
    [SerializeField] private Animator attemptsAnim;
    [SerializeField] private Animator currentTextAnim;
    [SerializeField] private Animator pointsAnim;
    [SerializeField] private Animator currentNumberAnim;
    [SerializeField] private Animator currentNumberCopyAnim;
    [SerializeField] private Animator smileAnim;
    [SerializeField] private Animator bestNumberAnim;

    [SerializeField] private GameObject boomParticles;
    [SerializeField] private GameObject newRecord;
    [SerializeField] private GameObject newRecordNotify;
    [SerializeField] private GameObject flash;
    [SerializeField] private GameObject shareReward;
    [SerializeField] private GameObject disclaimer;
    [SerializeField] private GameObject newRecordTextGo;
    [SerializeField] private GameObject gdprWindow;
    [SerializeField] private GameObject achievementPopUp;
    [SerializeField] private GameObject fpsGo;
    [SerializeField] private GameObject complexityGo;
    [SerializeField] private GameObject getGoldPopUpGo;
    [SerializeField] private GameObject crossPromoVideo;
    [SerializeField] private GameObject storageAlarm;
    [SerializeField] private GameObject promoLoading;
    [SerializeField] private GameObject promoCodeApplyButtonGo;
    [SerializeField] private GameObject popUpWatchingVideoCD;
    [SerializeField] private GameObject popUpPause;
    [SerializeField] private GameObject cloudLoading;
    [SerializeField] private GameObject fightTimer;
    [SerializeField] private GameObject invitePopUp;
    [SerializeField] private GameObject exitWindowGo;
    [SerializeField] private GameObject popUpNoAds;
    [SerializeField] private GameObject dailyQuestsPopUp;
    [SerializeField] private GameObject dailyQuestsButtonGo;

    [SerializeField] private InputField promoCodeInputField;
    [SerializeField] private Button cloudSaveButton;
    [SerializeField] private Button cloudDownloadButton;
    [SerializeField] private Button gdprPlayNowButton;

    [SerializeField] private Sprite iosLeadersSprite;
    [SerializeField] private Sprite androidLeadersSprite;
    [SerializeField] private Sprite iosShareSprite;
    [SerializeField] private Sprite androidShareSprite;
    [SerializeField] private Toggle agreePrivacyToggle;

    [SerializeField] private GameObject[] popUpWindows;
    [SerializeField] private GameObject[] restoreButtons;

    public bool CloudRestoreActionWait { get; private set; }
    
    private GuiState curGuiState;
    private GuiState prevGuiState;
    public bool inits;
    List<string> hiddenButtonNames = new List<string>(); 

    private void Awake()
    {
        shopManager = ServiceProvider.ShopManager;
        achivmentsManager = ServiceProvider.AchivmentsManager;
        gachaControl = ServiceProvider.GachaControl;
        nativeShare = ServiceProvider.NativeShare;
        particlesManager = ServiceProvider.ParticlesManager;
        gameManager = ServiceProvider.GameManager;
        iapManager = ServiceProvider.IAPManager;
        cameraControl = ServiceProvider.CameraControl;
        goldenShopControl = ServiceProvider.GoldenShopControl;
        screenShooter = ServiceProvider.ScreenShooter;
        dailyPrizeControl = ServiceProvider.DailyPrizeControl;
        firebaseStorageControl = ServiceProvider.FirebaseStorageControl;

        startWidthComboTimer = comboTimerRect.rect.width;

        EventManager.onStorageAlarm += SetStorageAlarm;
    }
    void Start()
    {
        gdprPlayNowButton.interactable = true;
        hiddenButtonNames.Add("ButtonRate"); 
        hiddenButtonNames.Add("ButtonLike"); 
        hiddenButtonNames.Add("ButtonInstagram"); 
        hiddenButtonNames.Add("ButtonTweet"); 
        hiddenButtonNames.Add("ButtonGoldShop"); 
        hiddenButtonNames.Add("ButtonLeaders"); 

        for (int i = 0; i < hiddenButtonNames.Count; i++)
        {
            GameObject.Find(hiddenButtonNames[i]).SetActive(false); 
        } 
        gachaControl.Init();
        SetLeadersButton();

        ShowDailyPrize();
    }

    private void Update()
    {
        if (GameObject.Find("DownButtonGroup/ButtonBadges") != null)
        {
            GameObject.Find("DownButtonGroup/ButtonBadges").transform.position = new Vector3(-138.2f, -33.1f, 10f);
        }
        if (GameObject.Find("DownButtonGroup/ButtonCollect") != null)
        {
            GameObject.Find("DownButtonGroup/ButtonCollect").transform.position = new Vector3(-150.2f, -33.1f, 10f);
        }

        if (GameObject.Find("ShareGroup/Share") != null)
        {
            GameObject.Find("ShareGroup/Share").SetActive(false);
        }
        ClosePrivacyPolicy();
        shareButton.gameObject.SetActive(false);
        moneyShopButton.gameObject.SetActive(false);
        aboutButton.gameObject.SetActive(false);
        noAdsButton.gameObject.SetActive(false);
        rewardButton.gameObject.SetActive(false);
        dailyQuestsButtonGo.gameObject.SetActive(false);
        if (Input.GetKeyDown(KeyCode.Escape) && !gameManager.playerData.newModsTutor)
        {
            if (invitePopUp.activeInHierarchy || raceTutor.gameObject.activeInHierarchy ||
                achievementPopUp.activeInHierarchy) return;

            if (!CheckBackButtonPopUp()) return;
            if (modalWindowOpened) { ButtonCloseGoldenShop(); return; }

            switch (curGuiState)
            {
                case GuiState.Menu:
                    gameManager.SavePlayerData();
                    QuitGame();
                    break;

                case GuiState.GamePlay:
                case GuiState.About:
                case GuiState.Settings:
                    ButtonHome();
                    break;

                case GuiState.Achivments:
                    ButtonCloseAchivments();
                    break;

                case GuiState.Weapons:
                    ButtonCloseWeapons();
                    break;

                case GuiState.Language:
                case GuiState.Concent:
                    ButtonSettings();
                    break;
            }
        }
    }

    private bool CheckBackButtonPopUp()
    {
        bool result = true;

        foreach (var window in popUpWindows)
        {
            if (window.activeInHierarchy)
            {
                window.SetActive(false);
                FadeScreen(false);
                result = false;
            }
        }

        return result;
    }

    private void QuitGame()
    {
        CallAndroidActivity("exit");
    }

    public void ButtonQuitGameYes()
    {
        Application.Quit();
    }

    public void ButtonQuitGameNo()
    {
        FadeScreen(false);
        exitWindowGo.GetComponent<Animator>().SetTrigger("exit");
    }

    private void SetLeadersButton()
    {
        leadersButton.GetComponent<Image>().sprite = androidLeadersSprite;
    }

    private void SetShareButton()
    {
#if UNITY_ANDROID
        shareButton.GetComponent<Image>().sprite = androidShareSprite;
        newRecordShareImage.sprite = androidShareSprite;
        dailyGiftShareImage.sprite = androidShareSprite;
#endif
    }

    public void InitAdsButtons()
    {
        var noAdsStatus = gameManager.IsNoAdsPurchased();
        noAdsButton.gameObject.SetActive(!noAdsStatus);
        noAdsButtonShop.gameObject.SetActive(!noAdsStatus);
        goldenShopControl.InitPacksButtons();

        if (!gameManager.playerData.gotoNextModsTutor)
            downButtonGroup.anchoredPosition = new Vector2(downButtonGroup.anchoredPosition.x, noAdsStatus ? 20 : iphoneXsafeZone ? 105 : 50);

        gameManager.GeneratorEndlessTVInit();

        foreach (GameObject restore in restoreButtons)
        {
            restore.SetActive(false);
        }
    }

    public void SetXSafeZone()
    {
        iphoneXsafeZone = true;
        InitAdsButtons();
    }

    public void ChangeState(GuiState state)
    {
        if (curGuiState == state)
            return;

        if (state == GuiState.GamePlay)
            EventManager.GamePlayStarted();

        prevGuiState = curGuiState;
        curGuiState = state;

        ShowWindow(GetWindow(curGuiState));

        SwitchDownButtons(state);

        CheckGacha();
    }

    private void ReturnState()
    {
        GuiState temp = prevGuiState;
        prevGuiState = curGuiState;
        curGuiState = temp;

        ShowWindow(GetWindow(curGuiState));
    }

    private void ShowWindow(RectTransform rect)
    {
        GetWindow(prevGuiState).gameObject.SetActive(false);
        rect.gameObject.SetActive(true);
        if(rect == achivments)
        {

            GameObject.Find("Toggle (6)")?.SetActive(false);
            GameObject.Find("Toggle (7)")?.SetActive(false);
            GameObject.Find("Toggle (8)")?.SetActive(false);
            GameObject.Find("Toggle (55)")?.SetActive(false);

            int childCount = rect.GetChild(5).GetChild(0).GetChild(0).GetChild(0).GetChild(0).childCount;
            for (int i = 0; i < childCount; i++)
            {
                Debug.LogError(rect.GetChild(5).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(i).name);
            }
        }
    }

    private RectTransform GetWindow(GuiState state)
    {
        var rect = gamePlay;

        switch (state)
        {
            case GuiState.Menu:
                rect = menu;
                break;
            case GuiState.GamePlay:
                rect = gamePlay;
                break;
            case GuiState.Achivments:
                rect = achivments;
                break;
            case GuiState.Weapons:
                rect = weapons;
                break;
            case GuiState.About:
                rect = about;
                break;
            case GuiState.GoldenShop:
                rect = goldenShop;
                break;
            case GuiState.Language:
                rect = language;
                break;
            case GuiState.Settings:
                rect = settings;
                break;
            case GuiState.DailyPrize:
                rect = dailyPrize;
                break;
            case GuiState.Concent:
                rect = concent;
                break;
        }

        return rect;
    }

    public GuiState GetCurrentGuiState()
    {
        return curGuiState;
    }

    public bool IsAnyModalWindowOpened()
    {
        return modalWindowOpened;
    }

    private void OpenModalWindow(GuiState state, bool value = true)
    {
        GetWindow(state).gameObject.SetActive(value);
        GetWindow(curGuiState).gameObject.SetActive(!value);

        modalWindowOpened = value;

        SwitchDownButtons(!value ? curGuiState : state);

        CheckGacha();

        if (gameManager.gameState != GameState.Menu && value)
            EventManager.SetWeapon();
        else if (gameManager.gameState != GameState.Menu && !value)
            EventManager.GamePlayStarted();
    }

    public void SetModalWindowOpened(bool value)
    {
        modalWindowOpened = value;
    }

    public void ButtonSwitchMode(bool next)
    {
        SoundTap();

        gameManager.SetNewMode(next);
    }

    public void ButtonSwitchMode(int index)
    {
        SoundTap();

        gameManager.SetNewMode(index);
    }

    public void ButtonPlay()
    {
        CallAndroidActivity("hideBanner");
        achievementsButtonImage.color = nonActiveColor;
        weaponsButtonImage.color = nonActiveColor;
        Singleton<WeaponPreview3D>.Instance.Disable();

        EventManager.GamePlay();
        SoundTap();
    }

    public void ButtonRestart()
    {
        EventManager.Restart();
    }

    public void ButtonHome()
    {
        CallAndroidActivity("showBanner");
        inits = false;
        achievementsButtonImage.color = nonActiveColor;
        weaponsButtonImage.color = nonActiveColor;

        EventManager.Menu();
        SoundTap();
        Singleton<WeaponPreview3D>.Instance.Disable();

        SetTutor(string.Empty, false);

        if (gameManager.playerData.gameVisit > 1)
            ShowDailyPrize();
    }

    public void ButtonGoldenShop()
    {
        if (curGuiState == GuiState.GameOver || curGuiState == GuiState.GamePlay)
            Singleton<FirebaseAnalyticsControl>.Instance.ModeClickShop(gameManager.GetGeneratorMode());

        if (!gameManager.IsInternetAvaliable())
        {
            SetNoConnectionPopUp();
            return;
        }

        if (curGuiState == GuiState.DailyPrize) return;

        SetTutor(string.Empty, false);
        goldenShopControl.Init();
        OpenModalWindow(GuiState.GoldenShop);
       
        SoundTap();
    }

    public void ButtonCloseGoldenShop()
    {
        OpenModalWindow(GuiState.GoldenShop, false);
        SoundTap();
    }

    public void ButtonWeapons()
    {
        if (curGuiState == GuiState.GameOver || curGuiState == GuiState.GamePlay)
            Singleton<FirebaseAnalyticsControl>.Instance.ModeClickKnifes(gameManager.GetGeneratorMode());

        SetTutor(string.Empty, false);

        if (curGuiState == GuiState.Weapons)
        {
            ButtonCloseWeapons();
            return;
        }

        if (curGuiState == GuiState.Achivments)
            ButtonCloseAchivments(false);

        weaponsButtonImage.color = activeColor;

        SignWeapons(false);
        WeaponsButtonAnim(false);

        ChangeState(GuiState.Weapons);
        shopManager.InitShop(true);

        Singleton<WeaponPreview3D>.Instance.Enable();
        SoundTap();
    }

    public void ButtonCloseWeapons(bool full = true)
    {
        weaponsButtonImage.color = nonActiveColor;

        ChangeState(prevGuiState);
        Singleton<WeaponPreview3D>.Instance.Disable();
        cameraControl.SetParametrs();

        if (full)
        {
            SoundTap();
            EventManager.Restart();
        }
    }

    public void ButtonAchivments()
    {
        if (curGuiState == GuiState.GameOver || curGuiState == GuiState.GamePlay)
            Singleton<FirebaseAnalyticsControl>.Instance.ModeClickBadges(gameManager.GetGeneratorMode());

        SetTutor(string.Empty, false);

        if (curGuiState == GuiState.Achivments)
        {
            ButtonCloseAchivments();
            return;
        }
        if (curGuiState == GuiState.Weapons)
            ButtonCloseWeapons(false);

        achievementsButtonImage.color = activeColor;

        ChangeState(GuiState.Achivments);
        achivmentsManager.InitAchivments(true);

        if (GameObject.Find("TakeRewardButton") != null)
        {
            Debug.LogError(GameObject.Find("TakeRewardButton").transform.childCount);
        }

        SoundTap();
        if (gameManager.gameState != GameState.Menu)
            EventManager.SetWeapon();
    }

    public void ButtonCloseAchivments(bool full = true)
    {
        achievementsButtonImage.color = nonActiveColor;

        ChangeState(prevGuiState);

        cameraControl.SetParametrs();

        if (full)
        {
            SoundTap();
            EventManager.Restart();
        }
    }

    public void ButtonLeadersBoard()
    {
        SoundTap();
        gameManager.PushLeadersBoards();
        Singleton<SocialHelper>.Instance.ShowLeaderBoard();
    }
    public void ButtonAbout()
    {
        ChangeState(GuiState.About);
        SoundTap();
    }



    public void ButtonSettings()
    {
        ChangeState(GuiState.Settings);
        SoundTap();
    }

    public void ButtonConcent()
    {
        agreePrivacyText.text = string.Format("{0}", (DateTime)gameManager.playerDataU6.date);
        ChangeState(GuiState.Concent);
        SoundTap();
    }

    public void ButtonLanguage()
    {
        ChangeState(GuiState.Language);
        SoundTap();
    }

    public void ButtonGoToPrivocy()
    {
        Query("GDPR");
        Log(111);

        HideSelectedObject();

    }
    public void ButtonGoToTerms()
    {
        Log(222);
        HideSelectedObject();
    }

    public void CancelConsent()
    {
        gameManager.playerDataU6.policyAgree = false;
        agreePrivacyToggle.isOn = false;
        gdprPlayNowButton.interactable = false;
        Adjust.gdprForgetMe();
        gameManager.DisableBanner();
        ButtonHome();
        ButtonSetGDPR();
    }

    public void ButtonRestoreIAP()
    {
        SoundTap();
        iapManager.RestoreIAP();
    }

    public void RestoreComplete()
    {
        if (popUpRestoreComplete.gameObject.activeInHierarchy || gameManager.playerData.swipeTutor) return;
        FadeScreen();
        popUpRestoreComplete.gameObject.SetActive(true);
    }

    public void ButtonRestoreIAPOK()
    {
        SoundTap();
        FadeScreen(false);
        popUpRestoreComplete.GetComponent<Animator>().SetTrigger("exit");
    }

    public void ButtonRate()
    {
        if (!gameManager.IsInternetAvaliable())
        {
            SetNoConnectionPopUp();
            return;
        }

        Application.OpenURL(GetAppLink());

        Singleton<AchivmentsControl>.Instance.Rate();

        SoundTap();
    }

    private string GetAppLink()
    {
        return "https://play.google.com/store/apps/details?id=com.example.knife";
    }

    public void ButtonGoToSite(string url)
    {
        Debug.LogError("TTT");
        Application.OpenURL(url);
    }

    public void ButtonFaceBook()
    {
        if (!gameManager.IsInternetAvaliable())
        {
            SetNoConnectionPopUp();
            return;
        }

        Application.OpenURL("https://www.facebook.com/ExampleStudio/");

        Singleton<AchivmentsControl>.Instance.FaceBook();

        SoundTap();
    }

    public void ButtonTwitter()
    {
        if (!gameManager.IsInternetAvaliable())
        {
            SetNoConnectionPopUp();
            return;
        }

        Application.OpenURL("https://twitter.com/ExampleKnife/");

        Singleton<AchivmentsControl>.Instance.Twitter();

        SoundTap();
    }

    public void ButtonInstagram()
    {
        if (!gameManager.IsInternetAvaliable())
        {
            SetNoConnectionPopUp();
            return;
        }

        Application.OpenURL("https://www.instagram.com/exampleknife/");

        Singleton<AchivmentsControl>.Instance.Instagram();

        SoundTap();
    }

    public void ButtonShare()
    {
        Destroy(EventSystem.current.currentSelectedGameObject);
    }

    private void SwitchButtonsText(bool value)
    {
        for (int i = 0; i < buttonsText.Length; i++)
        {
            buttonsText[i].enabled = value;
        }
    }

    public void SwitchDownButtons(GuiState state)
    {
        if (gameManager.playerData.swipeTutor) return;

        switch (state)
        {
            case GuiState.Menu:
                SwitchButtonsText(true);

                prevModeButton.gameObject.SetActive(false);
                nextModeButton.gameObject.SetActive(false);
                collectButton.gameObject.SetActive(true);
                bagesButton.gameObject.SetActive(true);
                shareButton.gameObject.SetActive(false);
                moneyShopButton.gameObject.SetActive(true);
                rewardButton.gameObject.SetActive(false);
                aboutButton.gameObject.SetActive(false);
                break;

            case GuiState.GamePlay:
                SwitchButtonsText(true);

                prevModeButton.gameObject.SetActive(true);
                nextModeButton.gameObject.SetActive(true);

                prevModeButton.position = new Vector3(-170f, -33.1f, 10f);
                nextModeButton.position = new Vector3(-130f, -33.1f, 10f);
                collectButton.gameObject.SetActive(true);
                bagesButton.gameObject.SetActive(true);

                moneyShopButton.gameObject.SetActive(false);
                rewardButton.gameObject.SetActive(false);
                shareButton.gameObject.SetActive(false);
                aboutButton.gameObject.SetActive(false);
                break;

            case GuiState.GameOver:
                break;

            case GuiState.Achivments:
            case GuiState.Weapons:
                SwitchButtonsText(true);

                prevModeButton.gameObject.SetActive(false);
                nextModeButton.gameObject.SetActive(false);
                collectButton.gameObject.SetActive(true);
                bagesButton.gameObject.SetActive(true);

                moneyShopButton.gameObject.SetActive(false);
                aboutButton.gameObject.SetActive(true);
                shareButton.gameObject.SetActive(false);
                rewardButton.gameObject.SetActive(false);
                break;

            case GuiState.About:
            case GuiState.GoldenShop:
            case GuiState.Language:
            case GuiState.Settings:
            case GuiState.DailyPrize:
            case GuiState.Concent:
                prevModeButton.gameObject.SetActive(false);
                nextModeButton.gameObject.SetActive(false);
                collectButton.gameObject.SetActive(false);
                bagesButton.gameObject.SetActive(false);

                moneyShopButton.gameObject.SetActive(false);
                rewardButton.gameObject.SetActive(false);
                shareButton.gameObject.SetActive(false);
                aboutButton.gameObject.SetActive(false);
                break;
        }
    }

    public void SetTutorButtons(int count)
    {
        switch (count)
        {
            case 0:
                rewardButton.gameObject.SetActive(false);
                shareButton.gameObject.SetActive(false);
                aboutButton.gameObject.SetActive(false);
                moneyShopButton.gameObject.SetActive(false);
                bagesButton.gameObject.SetActive(false);
                dailyQuestsButtonGo.SetActive(false);

                collectButton.gameObject.SetActive(false);
                prevModeButton.gameObject.SetActive(false);
                nextModeButton.gameObject.SetActive(false);
                inits = true;
                break;

            case 1:
                moneyShopButton.gameObject.SetActive(false);
                bagesButton.gameObject.SetActive(false);

                collectButton.gameObject.SetActive(true);
                prevModeButton.gameObject.SetActive(false);
                nextModeButton.gameObject.SetActive(false);
                break;

            case 2:
                moneyShopButton.gameObject.SetActive(false);
                bagesButton.gameObject.SetActive(false);

                collectButton.gameObject.SetActive(true);
                prevModeButton.gameObject.SetActive(true);
                nextModeButton.gameObject.SetActive(true);
                break;

            case 3:
                moneyShopButton.gameObject.SetActive(false);
                bagesButton.gameObject.SetActive(true);

                collectButton.gameObject.SetActive(true);
                prevModeButton.gameObject.SetActive(true);
                nextModeButton.gameObject.SetActive(true);
                break;
        }
    }

    public void SetRecordText(int points, bool isNewRecord = true)
    {
        recordText.text = string.Format("{0}", points);
        newRecordTextGo.SetActive(isNewRecord);
    }

    public void SetNewRecordNotify(bool value = true)
    {
        newRecordNotify.SetActive(value);

        if (value && curGuiState == GuiState.GamePlay)
            SoundManager.Play("sharePhoto");
    }

    public void ButtonNewRecordNotify()
    {
        SetNewRecord();
        newRecordNotify.SetActive(false);
    }

    public void ButtonShootEndlessRecord()
    {
        FlashLight();
        gameManager.ShootEndlessRecord();
        SoundManager.Play("sharePhoto");
    }

    public void SetNewRecord()
    {
        if (newRecord.activeInHierarchy) return;

        SetTutor(string.Empty, false);

        FadeScreen();

        shareReward.SetActive(gameManager.NeedShareReward());

        newRecord.SetActive(true);
        SoundManager.Play("shareWindow");
    }

    public void ButtonCloseNewRecord()
    {
        FadeScreen(false);

        SoundManager.Play("shareWindowClose");
        newRecord.GetComponent<Animator>().SetTrigger("exit");
    }

    public void ButtonShareNewRecord()
    {
        EventSystem.current.currentSelectedGameObject.SetActive(false);
    }

    private void OnFinishedSharing(eShareResult _result)
    {
        if (shareReward.activeSelf) gameManager.SetMoney(gameManager.ShareNewRecordReward);

        ButtonCloseNewRecord();
        Singleton<AchivmentsControl>.Instance.ShareAchievement();
    }

    public void ButtonSetDisclaimer(bool value = true)
    {
        disclaimer.SetActive(value);
        SetTutorButtons(0);
        shop3dIcon.localPosition = new Vector3(shop3dIcon.localPosition.x, shop3dIcon.localPosition.y, -shop3dIcon.localPosition.z);

        if (!value)
        {
            SoundTap();

            if (gameManager.NeedInstallReward)
                gameManager.SetInstallRewardWindow();
            else
                gameManager.SetSubscriptionWindow();
        }
    }

    public void ButtonSetGDPR(bool value = true)
    {
        gdprWindow.SetActive(value);
        SwitchDownButtons(value ? GuiState.Concent : GuiState.Menu);
        if (!value)
        {
            SoundTap();
        }
    }

    public void ToggleSetActiveGDPRButton(bool value)
    {
        Debug.LogError(EventSystem.current.currentSelectedGameObject.transform.parent.name + "+++");
        Debug.LogError(EventSystem.current.currentSelectedGameObject.transform.name + "---");
        gdprPlayNowButton.interactable = value;
    }

    public void SetUpdateInfo()
    {
        if (updateInfo.gameObject.activeInHierarchy) return;

        FadeScreen();
        updateInfo.gameObject.SetActive(true);
    }

    public bool IsNewRecordActive()
    {
        return newRecord.activeSelf;
    }

    public void SignWeapons(bool anim = true)
    {
        if (!signWeaponsAnim.isInitialized) return;

        if (anim && !weaponSigned && curGuiState != GuiState.Weapons)
        {
            signWeaponsAnim.SetTrigger("sign");
            weaponSigned = true;
        }
        else if (!anim)
        {
            signWeaponsAnim.SetTrigger("signNone");
            weaponSigned = false;
        }
    }

    public void SignAchivments(bool anim = true)
    {
        if (!signAchivmentsAnim.isInitialized) return;

        if (anim && !achievementSigned && curGuiState != GuiState.Achivments)
        {
            signAchivmentsAnim.SetTrigger("sign");
            achievementSigned = true;
        }
        else if (!anim)
        {
            signAchivmentsAnim.SetTrigger("signNone");
            achievementSigned = false;
        }
    }

    public void WeaponsButtonAnim(bool anim = true)
    {
        if (!buttonWeaponsAnim.isInitialized) return;

        if (anim && !weaponAnimated)
        {
            buttonWeaponsAnim.SetTrigger("anim");
            weaponAnimated = true;
        }
        else if (!anim)
        {
            buttonWeaponsAnim.SetTrigger("none");
            weaponAnimated = false;
        }
    }

    public void AchivmentsButtonAnim(bool anim = true)
    {
        if (!buttonAchivmentsAnim.isInitialized) return;

        if (anim && !achievementAnimated)
        {
            buttonAchivmentsAnim.SetTrigger("anim");
            achievementAnimated = true;
        }
        else if (!anim)
        {
            buttonAchivmentsAnim.SetTrigger("none");
            achievementAnimated = false;
        }
    }

    public void CoinsAnim()
    {
        coinsAnim.SetTrigger("anim");
    }

    public void SoundTap()
    {
        SoundManager.Play("guiTap");
    }

    public void ResetSave()
    {
        var gameManager = ServiceProvider.GameManager;
        gameManager.ResetAllPlayerData();
        gameManager.SavePlayerData();
        Application.Quit();
        Debug.Log("RESET SAVES");
    }

    public void DebugNoAds()
    {
        GameManager gameManager = ServiceProvider.GameManager;
        gameManager.NoAdsPurchased();
        gameManager.SetMoney(279000);
    }

    private void CheckGacha()
    {
        if (curGuiState == GuiState.Menu)
            gachaControl.Init();
        else
            gachaControl.StopCounter();
    }

    public void SetTutor(string trigger, bool value = true)
    {
        if (value)
        {
            tutorAnim.gameObject.SetActive(true);
            tutorAnim.SetTrigger(trigger);
        }
        else
        {
            tutorAnim.SetTrigger("default");
        }
    }

    public void SetRaceTutor()
    {
        raceTutor.gameObject.SetActive(true);
    }

    public void ButtonEndlessMove(bool value)
    {
        if (value)
            cameraControl.ButtonMoveDown();
        else
            cameraControl.ButtonMoveUp();

        gameManager.DisableNextTapTutor();
    }

    public void SetPopUpRevive(bool value = true)
    {
        if (!value)
        {
            FadeScreen(false);
            popUpReviveToReward.GetComponent<Animator>().SetTrigger("exit");
        }
        else
        {
            if (popUpReviveToReward.gameObject.activeInHierarchy) return;

            FadeScreen();
            popUpReviveToReward.gameObject.SetActive(true);
        }
    }

    public void FadeScreen(bool value = true)
    {
        fadeStatus = value ? fadeStatus + 1 : fadeStatus - 1;

        if (fadeStatus != 0 && !value || fadeStatus != 1 && value) return;

        if (fadeScreenCoroutine != null)
            StopCoroutine(fadeScreenCoroutine);

        fadeScreenCoroutine = StartCoroutine(Fade(value));
    }
    
    public IEnumerator FadeScreenCoroutine(bool value = true)
    {
        yield return null;
        FadeScreen(value);
    }

    private IEnumerator Fade(bool value)
    {
        int from = value ? 0 : 200;
        int to = value ? 200 : 0;

        fadeImage.enabled = true;
        if (value)
        {
            fadeImage.raycastTarget = true;
        }
        else
        {
            fadeImage.raycastTarget = false;
        }
        var time = Time.time;
        while (Time.time - time <= 1)
        {
            var colorA = Mathf.Lerp(from, to, Time.time - time);
            fadeImage.color = new Color32(0, 0, 0, (byte)colorA);
            yield return null;
        }

        if (!value) fadeImage.enabled = false;

        fadeScreenCoroutine = null;
    }

    public void SetPricing(int count, int combo = 0)
    {
        pricingCount.text = string.Format("{0}", count);
        pricingCombo.text = combo < 2 ? string.Empty : string.Format("x{0}", combo);

        pricingAnim.SetTrigger("enter");
    }

    public void SetTargetAttempt(int index, int points)
    {
        attemptsImages[index].enabled = false;
        var text = points == 0 ? "x" : string.Format("{0}", points);
        attemptsAnim.SetTrigger(index.ToString());
        attemptsNumbers[index].text = text;
    }

    public void PrepareTargetAttemt()
    {
        foreach (var image in attemptsImages)
        {
            image.enabled = enabled;
        }

        foreach (var number in attemptsNumbers)
        {
            number.text = string.Empty;
        }
    }

    public void ResetTargetAttempt()
    {
        foreach (var image in attemptsImages)
        {
            image.enabled = false;
        }

        foreach (var number in attemptsNumbers)
        {
            number.text = string.Empty;
        }
    }

    public void PrepareTrees(bool value = true)
    {
        arrowUp.gameObject.SetActive(value);
        droneMessage.gameObject.SetActive(value);
    }

    public void PrepareZen(bool value = true)
    {
        zenCombo.gameObject.SetActive(value);
    }

    public void PrepareTarget(bool value = true)
    {
        targetChest.gameObject.SetActive(value);
    }

    public void PrepareEndless(bool value = true)
    {
        endlessPrize.gameObject.SetActive(value);
        arrowLeft.gameObject.SetActive(value);
        endlessTakeShoot.gameObject.SetActive(value);
        endlessMultiPlayer.gameObject.SetActive(value);
    }

    public void PrepareRace(bool value = true)
    {
        arrowLeft.gameObject.SetActive(value);
        raceLives.gameObject.SetActive(value);
        raceSaveKnife.gameObject.SetActive(value);
    }

    public void PrepareFight(bool value = true)
    {
        arrowLeft.gameObject.SetActive(value);
        fightPosition.gameObject.SetActive(value);
        FightModeBossMessageActivate(value);
        fightTimer.SetActive(false);
    }

    public void PrepareBoom(bool value = true)
    {
        boomAttempt.gameObject.SetActive(value);
    }

    public void FightModeBossMessageActivate(bool value)
    {
        fightBossMessage.gameObject.SetActive(value);
    }

    public void SetTreesArrowUp(int value)
    {
        var state = arrowUpAnim.GetCurrentAnimatorStateInfo(0);

        if (value >= 2)
        {
            arrowUpText.text = string.Format("{0}", value);
            if (!state.IsName("enter"))
                arrowUpAnim.SetTrigger("enter");
        }
        else if (value != 0)
        {
            arrowUpText.text = string.Format("{0}", value);
            if (state.IsName("enter"))
                arrowUpAnim.SetTrigger("exit");
        }
    }

    public void FightModeActivate()
    {
        if (invitePopUp.activeInHierarchy)
        {
            FadeScreen(false);
            invitePopUp.GetComponent<Animator>().SetTrigger("exit");
        }
        else
            Singleton<FirebaseAnalyticsControl>.Instance.FightModeBannerClick();

        FightModeBossMessageActivate(false);

        if (gameManager.IsFightLevelUnlocked()) SetFightTimer();
        else SetInvitePopUp();
    }

    public void SetFightTimer()
    {
        fightTimer.SetActive(true);
        gameManager.FightModeStartTimer();
    }

    public void SetInvitePopUp()
    {
        if (invitePopUp.activeInHierarchy)
            return;

        FadeScreen();
        invitePopUp.SetActive(true);

        for (int i = 0; i < invitePopUp.transform.childCount; i++)
        {
            invitePopUp.transform.Find("ButtonYes").gameObject.SetActive(false);
        }
    }

    public void ButtonInviteSkip()
    {
        FadeScreen(false);
        invitePopUp.SetActive(false);
        ButtonSwitchMode(true);
        Singleton<FirebaseAnalyticsControl>.Instance.FightModeClickNextMode();
    }

    public void SetMode()
    {
        switch (gameManager.GetGeneratorMode())
        {
            case GameMode.Endless:
            case GameMode.EndlessMultiPlayer:
                prevModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod1");
                nextModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod3");
                break;

            case GameMode.Meditation:
                GameObject.Find("TNT/Bone/tnt_base")?.SetActive(false);
                GameObject.Find("TNT/Bone").GetComponentInChildren<MeshRenderer>().enabled = false;
                prevModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod7");
                nextModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod2");

                break;

            case GameMode.Trees:
                prevModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod2");
                nextModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod4");
                break;

            case GameMode.Target:
                prevModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod3");
                nextModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod5");
                break;

            case GameMode.Race:
                prevModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod4");
                nextModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod6");
                break;

            case GameMode.Fight:

                prevModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod5");
                nextModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod7");

                break;

            case GameMode.Boom:

                prevModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod6");
                nextModeButtonText.text = LocalizationManager.Instance.GetTextByKey("g_mod1");

                break;
        }
    }

    public void SetTurnCount(int count, int combo)
    {
    }

    public void SetComboTimer(bool value = true)
    {
        if (value)
        {
            comboTimerAnim.SetTrigger("enter");
            comboTimer = StartCoroutine(ComboTimerOn());
        }
        else
        {
            comboTimerAnim.SetTrigger("exit");

            if (comboTimer != null)
                StopCoroutine(comboTimer);
        }
    }

    private IEnumerator ComboTimerOn()
    {
        var time = Time.time;

        while (Time.time - time <= 1)
        {
            var width = Mathf.Lerp(startWidthComboTimer, 0, Time.time - time);
            comboTimerRect.sizeDelta = new Vector2(width, comboTimerRect.rect.height);
            yield return null;
        }

        comboTimerRect.sizeDelta = new Vector2(0f, comboTimerRect.rect.height);
    }

    public void FailTurnCount()
    {
    }

    public void ResetTurnCount()
    {
    }

    public void SetPoints(int points)
    {
    }

    public void ApplyPoints()
    {
    }

    public void ResetPoints()
    {
    }

    public void SetCoins(int coins)
    {
        coinsText.text = string.Format("{0}", coins);
        CoinsAnim();
        particlesManager.EmitSystem(boomParticles);
        SoundManager.Play("guiCoin");
    }

    public void SetBestNumber(int number, bool anim)
    {
        bestNumber.text = string.Format("{0}", number);
        if (anim && bestNumberAnim.isInitialized)
            bestNumberAnim.SetTrigger("boom");
    }

    public void SetBestText(GameMode mode)
    {
        if (mode == GameMode.Fight) bestText.text = LocalizationManager.Instance.GetTextByKey("g_mod6");
        else if (mode == GameMode.Boom) bestText.text = LocalizationManager.Instance.GetTextByKey("bo_st");
        else bestText.text = LocalizationManager.Instance.GetTextByKey("g_bestscrore");
    }

    public void SetBestColor(GameMode mode)
    {
        var color = bestColorDefault;

        if (mode == GameMode.Fight)
            color = bestColorFight;

        bestNumber.color = color;
        bestText.color = color;
    }

    public void SetCurrentText(string text)
    {
    }

    public void SetCurrentNumber(int number, bool copy)
    {
        if (number == 0)
        {
            SetActionCurrentNumber(false);
        }
        else
        {
            if (currentNumberAnim.isInitialized) currentNumberAnim.SetTrigger("boom");
        }
        currentNumber.text = string.Format("{0}", number);
        
        if (number == 0 & copy) 
        {
            currentNumberAnimCopy.text = string.Format("{0}", number);
            if (currentNumberCopyAnim.isInitialized) {
                currentNumberCopyAnim.SetTrigger("action");
            }

        }
    }

    public void SetActionCurrentNumber(bool value = true)
    {
        if (!currentNumberAnim.isInitialized) return;
        if (value)
            currentNumberAnim.SetTrigger("action");
        else
            currentNumberAnim.SetTrigger("reset");
    }

    public void SetSmile(Sprite smile)
    {
        if (!smileAnim.isInitialized) return;

        smileImage.sprite = smile;
        smileImage.transform.eulerAngles = new Vector3(0, 0, Random.Range(-15, 15));
        smileAnim.SetTrigger("enter");
    }

    public void ResetSmile()
    {
        if (!smileAnim.isInitialized) return;

        smileAnim.SetTrigger("reset");
    }

    public void SetNoConnectionPopUp()
    {
        Debug.LogError(EventSystem.current.currentSelectedGameObject.transform.name + "999");
        if (popUpNoConnection.gameObject.activeInHierarchy)
            return;

        FadeScreen();
        popUpNoConnection.gameObject.SetActive(false);
        popUpNoConnection.gameObject.SetActive(true);
    }

    public void ButtonConnectionInfoOk()
    {
        SoundTap();
        popUpNoConnection.GetComponent<Animator>().SetTrigger("exit");
        FadeScreen(false);
    }

    public void SetNewVersionPopUp()
    {
        if (popUpNewVersion.gameObject.activeInHierarchy)
            return;

        FadeScreen();
        popUpNewVersion.gameObject.SetActive(true);
    }

    public void ButtonNewVersionClose()
    {
        SoundTap();
        popUpNewVersion.GetComponent<Animator>().SetTrigger("exit");
        FadeScreen(false);
    }

    public void ButtonNewVersionYes()
    {
        Application.OpenURL(GetAppLink());
        ButtonNewVersionClose();
    }

    public void ButtonPromoCodePopUp()
    {
        if (popUpPromoCode.gameObject.activeInHierarchy)
            return;
        
        if (!gameManager.IsInternetAvaliable())
        {
            SetNoConnectionPopUp();
            return;
        }

        promoResultText.enabled = false;
        promoCodeInputField.gameObject.SetActive(true);
        promoLoading.SetActive(false);
        promoCodeApplyButtonGo.SetActive(true);
        promoCodeInputField.interactable = true;
        
        SoundTap();
        
        FadeScreen();
        popUpPromoCode.gameObject.SetActive(true);
    }

    public void ButtonPromoCodeExit()
    {
        SoundTap();
        popUpPromoCode.GetComponent<Animator>().SetTrigger("exit");
        FadeScreen(false);
    }

    public void ButtonPromoCodeApply()
    {
        SoundTap();

        if (string.IsNullOrEmpty(promoCodeInputField.text) || promoCodeInputField.text.Length != 10) return;

        promoCodeApplyButtonGo.SetActive(false);
        promoCodeInputField.interactable = false;
        promoCodeInputField.gameObject.SetActive(false);
        promoLoading.SetActive(true);
    }

    public void PromoCallback(PromoResult result)
    {
        promoLoading.SetActive(false);

        var text = string.Empty;
        var color = Color.white;

        switch (result)
        {
            case PromoResult.Succes:
                text = LocalizationManager.Instance.GetTextByKey("pc_succes");
                color = Color.green;
                break;

            case PromoResult.AlreadyUse:
                text = LocalizationManager.Instance.GetTextByKey("pc_used");
                color = Color.grey;
                break;

            case PromoResult.Nothing:
                text = LocalizationManager.Instance.GetTextByKey("pc_nothing");
                color = Color.red;
                break;
        }

        promoResultText.text = text;
        promoResultText.color = color;

        promoResultText.enabled = true;
    }

    private void SetStorageAlarm()
    {
        if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
            Debug.LogError(EventSystem.current.currentSelectedGameObject.transform.name + "444");
        if (storageAlarm.activeSelf) return;

        FadeScreen();
        storageAlarm.SetActive(true);
    }

    public void ButtonCloseStorageAlarm()
    {
        FadeScreen(false);
        storageAlarm.GetComponent<Animator>().SetTrigger("exit");
    }

    public void SetWatchingVideoCD()
    {
        Debug.LogError(EventSystem.current.currentSelectedGameObject.transform.name + "555555");
        if (popUpWatchingVideoCD.gameObject.activeInHierarchy)
            return;

        FadeScreen();
        popUpWatchingVideoCD.gameObject.SetActive(true);
    }

    public void ButtonWatchingVideoCDOk()
    {
        SoundTap();
        popUpWatchingVideoCD.GetComponent<Animator>().SetTrigger("exit");
        FadeScreen(false);
    }

    public void SetPause()
    {
        if (popUpPause.gameObject.activeInHierarchy)
            return;
        FadeScreen();
        popUpPause.gameObject.SetActive(true);
    }

    public void ButtonPauseOk()
    {
        if (!popUpPause.gameObject.activeInHierarchy)
            return;

        SoundTap();
        popUpPause.GetComponent<Animator>().SetTrigger("exit");
        FadeScreen(false);
    }

    public void ShowDailyPrize()
    {
        if (curGuiState == GuiState.DailyPrize || !gameManager.playerDataU6.policyAgree) return;

        dailyPrizeControl.CheckTime();

        int day = gameManager.playerDataU4.dailyPrizeDay;

        if ((System.DateTime.UtcNow - gameManager.playerDataU4.dailyPrizeLastDay).TotalDays >= 1 && !gameManager.playerData.swipeTutor)
        {
            dailyPrizeControl.Init(day, true);

            if (modalWindowOpened)
                ButtonCloseGoldenShop();

            if (curGuiState != GuiState.Menu)
                ButtonHome();

            dailyQuestsButtonGo.SetActive(false);

            ChangeState(GuiState.DailyPrize);
        }
    }

    public void ButtonViewDailyPrize()
    {
        if (curGuiState == GuiState.DailyPrize) return;

        int day = gameManager.playerDataU4.dailyPrizeDay - 1;

        dailyPrizeControl.Init(day, false);
        dailyQuestsButtonGo.SetActive(false);
        ChangeState(GuiState.DailyPrize);
        SoundTap();
    }

    public void ShowSubscriptionStartPopUp()
    {
        if (curGuiState == GuiState.DailyPrize || curGuiState == GuiState.GamePlay || !gameManager.playerDataU6.policyAgree || gameManager.playerData.swipeTutor || getGoldPopUp) return;

        gameManager.ShowSubscriptionStartFullPopUp();
    }

    public void ShowCloudMessagingPopUp(int coins)
    {
        if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
            Debug.LogError(EventSystem.current.currentSelectedGameObject.transform.name + "22222222");
        getGoldPopUp = true;
        getGoldText.text = string.Format("{0} {1}", coins, LocalizationManager.Instance.GetTextByKey("p_coins"));

        if (!getGoldPopUpGo.activeInHierarchy)
        {
            FadeScreen();
            getGoldPopUpGo.SetActive(true);
        }
        else
            FadeScreen(false);
    }

    public void ButtonGetGoldOk()
    {
        SoundManager.Play("guiTap");
        FadeScreen(false);
        getGoldPopUpGo.GetComponent<Animator>().SetTrigger("exit");
    }

    public void FlashLight()
    {
        flash.SetActive(true);
    }

    public void ButtonCloudSavePopUp()
    {
        if (popUpCloudSave.gameObject.activeInHierarchy)
            return;

        if (!gameManager.IsInternetAvaliable())
        {
            SetNoConnectionPopUp();
            return;
        }

        cloudResultText.enabled = false;
        cloudLoading.SetActive(false);
        cloudDownloadButton.interactable = true;
        cloudSaveButton.interactable = true;

        SoundTap();

        FadeScreen();
        popUpCloudSave.gameObject.SetActive(true);
    }

    public void ButtonCloudSaveExit()
    {
        SoundTap();
        popUpCloudSave.GetComponent<Animator>().SetTrigger("exit");
        FadeScreen(false);
    }

    public void ButtonCloudSaveUpload()
    {
        cloudDownloadButton.interactable = false;
        cloudSaveButton.interactable = false;
        cloudLoading.SetActive(true);
        firebaseStorageControl.SaveInCloud();
    }

    public void ButtonCloudSaveDownload()
    {
        cloudDownloadButton.interactable = false;
        cloudSaveButton.interactable = false;
        cloudLoading.SetActive(true);
        firebaseStorageControl.DownloadFromCloud();
    }

    public void CloudCallback(CloudResult result)
    {
        cloudLoading.SetActive(false);

        var text = string.Empty;
        var color = Color.white;

        switch (result)
        {
            case CloudResult.Saved:
            case CloudResult.Downloaded:
                text = LocalizationManager.Instance.GetTextByKey("cs_complete");
                color = Color.green;
                break;

            case CloudResult.Unavailable:
                text = LocalizationManager.Instance.GetTextByKey("cs_unavailable");
                color = Color.grey;
                break;

            case CloudResult.Error:
                text = LocalizationManager.Instance.GetTextByKey("cs_error");
                color = Color.red;
                break;
        }

        cloudResultText.text = text;
        cloudResultText.color = color;

        cloudResultText.enabled = true;
    }

    public void CloudSaveRestorePopUp()
    {
        if (popUpRestoreCloudSave.gameObject.activeInHierarchy)
            return;

        FadeScreen();
        CloudRestoreActionWait = true;
        popUpRestoreCloudSave.gameObject.SetActive(true);
    }

    public void ButtonRestoreCloudSaveOk()
    {
        gameManager.RestoreSetTutorComplete();
        ButtonHome();
        firebaseStorageControl.RestoreFromCloud();
        ButtonRestoreCloudSaveExit();
    }

    public void ButtonRestoreCloudSaveExit()
    {
        CloudRestoreActionWait = false;

        SoundTap();
        popUpRestoreCloudSave.GetComponent<Animator>().SetTrigger("exit");
        FadeScreen(false);

        gameManager.playerDataU3.allowUpload = true;
    }

    public void SetNoAdsPopUp()
    {
        if (popUpNoAds.activeInHierarchy) return;
        GoldenShopGetPrice();
        FadeScreen();
        popUpNoAds.SetActive(true);
    }

    public void ButtonCloseNoAdsPopUp()
    {
        if (!popUpNoAds.activeInHierarchy) return;
        SoundTap();
        FadeScreen(false);
        popUpNoAds.GetComponent<Animator>().SetTrigger("exit");
    }

    public void GoldenShopGetPrice()
    {
        goldenShopControl.GetLocalizedPrice();
    }

    public void ShowFps()
    {
        fpsGo.SetActive(true);
    }

    public void ShowComplexity()
    {
        complexityGo.SetActive(true);
    }

    public void ButtonShowDailyQuests()
    {
        if (dailyQuestsPopUp.activeInHierarchy)
            return;

        SoundTap();

        gameManager.DisableTutor();
        dailyQuestsPopUp.SetActive(true);
        Debug.LogError(dailyQuestsPopUp.name); 
        gameManager.DailyQuestsAlreadyOpen = true;
    }

    public void HideGui()
    {
        GetComponent<CanvasGroup>().alpha = 0;
    }

    public void ShowCrossPromoVideo()
    {
        crossPromoVideo.SetActive(true);
    }

    public void CallAndroidActivity(string method)
    {
        AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call(method);
    }

    private GameObject[] allObjects;

    public void Test()
    {
        allObjects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
        foreach (GameObject o in allObjects)
        {
            Debug.LogError(o.gameObject.name);
        }
    }

    public void Query(string path)
    {
        for (int i = 0; i < GameObject.Find(path).transform.childCount; i++)
        {
            Debug.LogError(GameObject.Find(path).transform.GetChild(i).name);
        }
    }

    public void Log(int index)
    {
        Debug.LogError(EventSystem.current.currentSelectedGameObject.transform.parent.name + index);
        Debug.LogError(EventSystem.current.currentSelectedGameObject.transform.name + index + 111);
    }

    void ClosePrivacyPolicy()
    {
        if (GameObject.Find("PrivacyPolicyButton") == null)
            return;

        GameObject.Find("PrivacyPolicyButton").SetActive(false);
        GameObject.Find("TermsOfUseButton").SetActive(false);
        GameObject.Find("GDPR/Info").SetActive(true);
        GameObject.Find("GDPR/Info").transform.GetChild(2).GetComponent<Text>().text = "选择刀，击中目标!" + "收集大量的史诗刀，尝试所有的模式。我们已经有7种模式了!" + "\n" + "我们不断努力改进和更新，使游戏更加多样化和有趣的所有我们的玩家!";
        GameObject.Find("GDPR/Info").transform.GetChild(3).gameObject.SetActive(false);
        GameObject.Find("GDPR/AgreeGroup").SetActive(false);
    }

    void HideSelectedObject()
    {
        EventSystem.current.currentSelectedGameObject.SetActive(false);
    }

    public void CloseChild(string path)
    {
        for (int i = 0; i < GameObject.Find(path).transform.childCount; i++)
        {
            GameObject.Find(path).transform.GetChild(i).gameObject.SetActive(false);
        }


    }

    void LogComponents(string path)
    {
        var components = GameObject.Find(path).GetComponents<Component>();
        foreach (var component in components)
        {
            Debug.LogError(component.GetType());
        }
    }

    void LogChildNames(string path)
    {
        int childCount = GameObject.Find(path).transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Debug.LogError(GameObject.Find(path).transform.GetChild(i).name);
        }
    }

}
