/*
 * Gives the rest of the game one global place to reach its managers and controllers. ClassProvider
 * is a singleton whose public fields hold one reference per service. It never assigns them itself,
 * so each must be set from outside, and an unset one reads as null. ServiceProvider wraps every
 * field in a static read-only property that first calls Init on the singleton instance and then
 * returns the field, so callers can write ServiceProvider.GameManager instead of going through the
 * instance. Init only sets a flag once and returns early afterwards, so calling it from every
 * getter is cheap and repeatable.
 */
using Scripts.Network;
using Scripts.Utilities;
using UnityEngine;

public class ClassProvider : Singleton<ClassProvider>
{
    /// <summary>
    /// Each field below is returned as is by the matching ServiceProvider property; renaming or
    /// removing one means updating that property too.
    /// </summary>
    public GuiManager guiManager;
    public Generator generator;
    public ShopManager shopManager;
    public AchivmentsManager achivmentsManager;
    public AdsManager adsManager;
    public CameraControl cameraControl;
    public ParticlesManager particlesManager;
    public SoundController soundController;
    public ScreenShooter screenShooter;
    public RecordShootCameraControl recordShootCameraControl;
    public GoldenShopControl goldenShopControl;
    public GachaControl gachaControl;
    public FirebaseStorageControl firebaseStorageControl;
    public LobbyController lobbyController;
    public SubscriptionControl subscriptionControl;
    public BotsManager botsManager;
    public FightGeneration fightGeneration;
    public BoomGeneration boomGeneration;
    public LanguageManager languageManager;
    public GameManager gameManager;
    public DroneControl droneControl;
    public RaceGeneration raceGeneration;
    public RewardWindow rewardWindow;
    public NativeShare nativeShare;
    public IAPManager iapManager;
    public DailyPrizeControl dailyPrizeControl;
    public PushNotificationManager pushNotificationManager;
    public FirebaseRemoteConfigControl firebaseRemoteConfigControl;
    public WeaponsPackRemoteHandler weaponsPackRemoteHandler;
    public SpecialOfferManager specialOfferManager;

    /// <summary>
    /// Set on the first Init call and never cleared for the life of this instance.
    /// </summary>
    private bool inited = false;

    /// <summary>
    /// Idempotent: the first call sets the flag and every later call returns at once; no service
    /// field is touched, so it does not fill in missing references.
    /// </summary>
    public void Init()
    {
        if (inited)
        {
            return;
        }

        inited = true;
    }
}

/// <summary>
/// Static facade over ClassProvider.Instance; every property follows the same pattern of Init
/// followed by a field read, and none caches the result, so a field replaced on the instance is
/// seen by the next read.
/// </summary>
public static class ServiceProvider
{
    public static GuiManager GuiManager
    {
        get
        {
            // Init runs on every access before the field is read; after the first call it is only
            // a flag check.
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.guiManager;
        }
    }

    public static Generator Generator
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.generator;
        }
    }

    public static ShopManager ShopManager
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.shopManager;
        }
    }

    public static AchivmentsManager AchivmentsManager
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.achivmentsManager;
        }
    }

    public static AdsManager AdsManager
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.adsManager;
        }
    }

    public static CameraControl CameraControl
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.cameraControl;
        }
    }

    public static ParticlesManager ParticlesManager
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.particlesManager;
        }
    }

    public static SoundController SoundController
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.soundController;
        }
    }

    public static ScreenShooter ScreenShooter
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.screenShooter;
        }
    }

    public static RecordShootCameraControl RecordShootCameraControl
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.recordShootCameraControl;
        }
    }

    public static GoldenShopControl GoldenShopControl
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.goldenShopControl;
        }
    }

    public static GachaControl GachaControl
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.gachaControl;
        }
    }

    /// <summary>
    /// Like every property here, this only returns the stored reference; it does not create, start
    /// or connect the service.
    /// </summary>
    public static FirebaseStorageControl FirebaseStorageControl
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.firebaseStorageControl;
        }
    }

    public static LobbyController LobbyController
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.lobbyController;
        }
    }

    public static SubscriptionControl SubscriptionControl
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.subscriptionControl;
        }
    }

    public static BotsManager BotsManager
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.botsManager;
        }
    }

    public static FightGeneration FightGeneration
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.fightGeneration;
        }
    }

    public static BoomGeneration BoomGeneration
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.boomGeneration;
        }
    }

    public static LanguageManager LanguageManager
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.languageManager;
        }
    }

    /// <summary>
    /// GameManager is the service ClickDetector caches in Awake, so it must be assigned on
    /// ClassProvider before that component wakes.
    /// </summary>
    public static GameManager GameManager
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.gameManager;
        }
    }
    /// <summary>
    /// The properties do not follow the field order; each still reads the field of the same name.
    /// </summary>
    public static RaceGeneration RaceGeneration
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.raceGeneration;
        }
    }
    public static DroneControl DroneControl
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.droneControl;
        }
    }
    public static RewardWindow RewardWindow
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.rewardWindow;
        }
    }
    public static NativeShare NativeShare
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.nativeShare;
        }
    }
    public static IAPManager IAPManager
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.iapManager;
        }
    }
    public static DailyPrizeControl DailyPrizeControl
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.dailyPrizeControl;
        }
    }
    public static PushNotificationManager PushNotificationManager
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.pushNotificationManager;
        }
    }

    public static FirebaseRemoteConfigControl FirebaseRemoteConfigControl
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.firebaseRemoteConfigControl;
        }
    }

    public static WeaponsPackRemoteHandler WeaponsPackRemoteHandler
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.weaponsPackRemoteHandler;
        }
    }

    /// <summary>
    /// Returns null until specialOfferManager is assigned on the instance; the property has no
    /// setter, so assignment goes through ClassProvider.
    /// </summary>
    public static SpecialOfferManager SpecialOfferManager
    {
        get
        {
            ClassProvider.Instance.Init();
            return ClassProvider.Instance.specialOfferManager;
        }
    }
}
