/*
 * Moves player progress between save shapes. JsonPlayerData mirrors PlayerData field by field: its
 * constructor copies a PlayerData in, and GetPlayerData builds a new PlayerData back out, so a
 * save round trip is the constructor followed by GetPlayerData. CloudSave packs a subset of
 * PlayerData plus fields from several PlayerDataU objects into a compact record, narrowing integer
 * lists to ushort or byte arrays. The last two classes each carry one or two boolean flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Assets.Scripts.Utilities;

/// <summary>
/// The fields are public and there is a parameterless constructor, so a serializer can create an
/// empty instance and fill it. Each field here is copied to and from the PlayerData field of the
/// same name.
/// </summary>
[Serializable]
public class JsonPlayerData
{
    /// <summary>
    /// The version is carried through unchanged in both directions. Nothing in this class checks or
    /// converts it.
    /// </summary>
    public int saveVersion;

    public int coins;
    public int purchasedCoins;
    public float treesMaxHeight;
    public float treesFlagHeight;
    public int endlessTotalObjects;
    public int meditationMaxThrust;
    public int targetMaxCombo;

    public JsonDateTime lastGachaSpinDate;
    public JsonDateTime lastBeesFalling;
    public JsonDateTime lastShopGetCoins;
    public JsonDateTime lastNewSale;
    public JsonDateTime lastEndlessNewRecordShare;

    public int gachaOpenCount;
    public int gachaWeaponsCount;

    public List<int> basicWeapons;
    public List<int> allWeapons;

    public int throws;
    public int meditationThrows;
    public int treesThrows;
    public int endleesThrows;
    public int targetThrows;
    public int rowThrows;

    public int gameVisit;

    public List<ItemState> weaponStates;
    public List<bool> weaponsNovelty;
    public List<bool> weaponsSale;
    public List<float> weaponsAdsPrice;

    public List<AchivmentState> achivmentStates;

    public bool noAds;
    public bool starterPack;
    public bool weaponsPack1;
    public bool weaponsPack2;
    public bool weaponsPack3;
    public bool weaponsPack4;
    public bool weaponsPack5;
    public bool weaponsPack6;

    public int genCountEndless;
    public int endlessThrustCountFromGoldenBag;
    public JsonNullableFloat prevPosEndless;
    public string lastEndlessThrustedPlatformName;
    public List<SerializableVector3> activePoolEndlessPos;
    public List<string> activePoolEndlessName;
    public List<string> endlessGoldenBagPlatformsName;

    public bool mediationTutor;
    public bool endlessTutor;
    public bool treesTutor;
    public bool targetTutor;
    public bool buyNewKnifeTutor;
    public bool collectComboTutor;
    public bool nextTapTutor;
    public bool shopFirstTutor;
    public bool shopSecondTutor;
    public bool shopThirdTutor;
    public bool newModsTutor;
    public bool gotoNextModsTutor;
    public bool fullTutor;
    public bool firstSwipeKnife;
    public bool swipeTutor;

    public string language;

    /// <summary>
    /// Leaves every field at its default: 0 for numbers, false for flags and null for lists and
    /// strings.
    /// </summary>
    public JsonPlayerData()
    {

    }

    /// <summary>
    /// Reads every field from data, so a null argument throws NullReferenceException.
    /// </summary>
    public JsonPlayerData(PlayerData data)
    {
        saveVersion = data.saveVersion;

        coins = data.coins;
        purchasedCoins = data.purchasedCoins;
        treesMaxHeight = data.treesMaxHeight;
        treesFlagHeight = data.treesFlagHeight;
        endlessTotalObjects = data.endlessTotalObjects;
        meditationMaxThrust = data.meditationMaxThrust;
        targetMaxCombo = data.targetMaxCombo;

        lastGachaSpinDate = data.lastGachaSpinDate;
        lastBeesFalling = data.lastBeesFalling;
        lastShopGetCoins = data.lastShopGetCoins;
        lastNewSale = data.lastNewSale;
        lastEndlessNewRecordShare = data.lastEndlessNewRecordShare;

        gachaOpenCount = data.gachaOpenCount;
        gachaWeaponsCount = data.gachaWeaponsCount;

        // Lists are assigned by reference, not copied. This object and the source PlayerData share
        // the same list instances, so a change to one list before serializing changes what is
        // saved.
        basicWeapons = data.basicWeapons;
        allWeapons = data.allWeapons;

        throws = data.throws;
        meditationThrows = data.meditationThrows;
        treesThrows = data.treesThrows;
        endleesThrows = data.endleesThrows;
        targetThrows = data.targetThrows;
        rowThrows = data.rowThrows;

        gameVisit = data.gameVisit;

        weaponStates = data.weaponStates;
        weaponsNovelty = data.weaponsNovelty;
        weaponsSale = data.weaponsSale;
        weaponsAdsPrice = data.weaponsAdsPrice;

        achivmentStates = data.achivmentStates;

        noAds = data.noAds;
        starterPack = data.starterPack;
        weaponsPack1 = data.weaponsPack1;
        weaponsPack2 = data.weaponsPack2;
        weaponsPack3 = data.weaponsPack3;
        weaponsPack4 = data.weaponsPack4;
        weaponsPack5 = data.weaponsPack5;
        weaponsPack6 = data.weaponsPack6;

        genCountEndless = data.genCountEndless;
        endlessThrustCountFromGoldenBag = data.endlessThrustCountFromGoldenBag;
        prevPosEndless = data.prevPosEndless;
        lastEndlessThrustedPlatformName = data.lastEndlessThrustedPlatformName;
        activePoolEndlessPos = data.activePoolEndlessPos;
        activePoolEndlessName = data.activePoolEndlessName;
        endlessGoldenBagPlatformsName = data.endlessGoldenBagPlatformsName;

        mediationTutor = data.mediationTutor;
        endlessTutor = data.endlessTutor;
        treesTutor = data.treesTutor;
        targetTutor = data.targetTutor;
        buyNewKnifeTutor = data.buyNewKnifeTutor;
        collectComboTutor = data.collectComboTutor;
        nextTapTutor = data.nextTapTutor;
        shopFirstTutor = data.shopFirstTutor;
        shopSecondTutor = data.shopSecondTutor;
        shopThirdTutor = data.shopThirdTutor;
        newModsTutor = data.newModsTutor;
        gotoNextModsTutor = data.gotoNextModsTutor;
        fullTutor = data.fullTutor;
        firstSwipeKnife = data.firstSwipeKnife;
        swipeTutor = data.swipeTutor;

        language = data.language;
    }

    /// <summary>
    /// Builds the result only from the jsonData argument and never reads this instance's fields, so
    /// a loaded object is usually passed to itself, as json.GetPlayerData(json). This reverses the
    /// constructor field for field.
    /// </summary>
    public PlayerData GetPlayerData(JsonPlayerData jsonData)
    {
        PlayerData data = new PlayerData();
        data.saveVersion = jsonData.saveVersion;

        data.coins = jsonData.coins;
        data.purchasedCoins = jsonData.purchasedCoins;
        data.treesMaxHeight = jsonData.treesMaxHeight;
        data.treesFlagHeight = jsonData.treesFlagHeight;
        data.endlessTotalObjects = jsonData.endlessTotalObjects;
        data.meditationMaxThrust = jsonData.meditationMaxThrust;
        data.targetMaxCombo = jsonData.targetMaxCombo;

        data.lastGachaSpinDate = jsonData.lastGachaSpinDate;
        data.lastBeesFalling = jsonData.lastBeesFalling;
        data.lastShopGetCoins = jsonData.lastShopGetCoins;
        data.lastNewSale = jsonData.lastNewSale;
        data.lastEndlessNewRecordShare = jsonData.lastEndlessNewRecordShare;

        data.gachaOpenCount = jsonData.gachaOpenCount;
        data.gachaWeaponsCount = jsonData.gachaWeaponsCount;

        // As in the constructor, the new PlayerData receives the same list instances as jsonData,
        // not copies.
        data.basicWeapons = jsonData.basicWeapons;
        data.allWeapons = jsonData.allWeapons;

        data.throws = jsonData.throws;
        data.meditationThrows = jsonData.meditationThrows;
        data.treesThrows = jsonData.treesThrows;
        data.endleesThrows = jsonData.endleesThrows;
        data.targetThrows = jsonData.targetThrows;
        data.rowThrows = jsonData.rowThrows;

        data.gameVisit = jsonData.gameVisit;

        data.weaponStates = jsonData.weaponStates;
        data.weaponsNovelty = jsonData.weaponsNovelty;
        data.weaponsSale = jsonData.weaponsSale;
        data.weaponsAdsPrice = jsonData.weaponsAdsPrice;

        data.achivmentStates = jsonData.achivmentStates;

        data.noAds = jsonData.noAds;
        data.starterPack = jsonData.starterPack;
        data.weaponsPack1 = jsonData.weaponsPack1;
        data.weaponsPack2 = jsonData.weaponsPack2;
        data.weaponsPack3 = jsonData.weaponsPack3;
        data.weaponsPack4 = jsonData.weaponsPack4;
        data.weaponsPack5 = jsonData.weaponsPack5;
        data.weaponsPack6 = jsonData.weaponsPack6;

        data.genCountEndless = jsonData.genCountEndless;
        data.endlessThrustCountFromGoldenBag = jsonData.endlessThrustCountFromGoldenBag;
        data.prevPosEndless = jsonData.prevPosEndless;
        data.lastEndlessThrustedPlatformName = jsonData.lastEndlessThrustedPlatformName;
        data.activePoolEndlessPos = jsonData.activePoolEndlessPos;
        data.activePoolEndlessName = jsonData.activePoolEndlessName;
        data.endlessGoldenBagPlatformsName = jsonData.endlessGoldenBagPlatformsName;

        data.mediationTutor = jsonData.mediationTutor;
        data.endlessTutor = jsonData.endlessTutor;
        data.treesTutor = jsonData.treesTutor;
        data.targetTutor = jsonData.targetTutor;
        data.buyNewKnifeTutor = jsonData.buyNewKnifeTutor;
        data.collectComboTutor = jsonData.collectComboTutor;
        data.nextTapTutor = jsonData.nextTapTutor;
        data.shopFirstTutor = jsonData.shopFirstTutor;
        data.shopSecondTutor = jsonData.shopSecondTutor;
        data.shopThirdTutor = jsonData.shopThirdTutor;
        data.newModsTutor = jsonData.newModsTutor;
        data.gotoNextModsTutor = jsonData.gotoNextModsTutor;
        data.fullTutor = jsonData.fullTutor;
        data.firstSwipeKnife = jsonData.firstSwipeKnife;
        data.swipeTutor = jsonData.swipeTutor;

        data.language = jsonData.language;

        return data;
    }
}

/// <summary>
/// Holds a smaller subset than JsonPlayerData. There are no dates, tutorial flags, language,
/// per-mode throw counts, pack flags or endless pool state, and it adds values taken from the
/// PlayerDataU objects.
/// </summary>
[Serializable]
public class CloudSave
{
    /// <summary>
    /// The data constructor sets this to 1. The parameterless constructor leaves it at 0 until a
    /// serializer fills it.
    /// </summary>
    public byte version;

    public int coins;
    public float treesMaxHeight;
    public float treesFlagHeight;
    public int endlessTotalObjects;
    public int meditationMaxThrust;
    public int targetMaxCombo;

    public int gachaOpenCount;
    public int gachaWeaponsCount;

    /// <summary>
    /// These ushort arrays can hold only 0 to 65535 per entry, narrowed from the int lists in
    /// PlayerData.
    /// </summary>
    public ushort[] basicWeapons;
    public ushort[] allWeapons;

    /// <summary>
    /// Each entry is one byte, 0 to 255, holding a weapon state or an achievement state.
    /// </summary>
    public byte[] weaponStates;
    public ushort[] weaponsAdsPrice;

    public byte[] achivmentStates;

    public int dailyPrizeDay;
    public int throws;
    public int allEarnedCoins;
    public int droneKickedCount;
    public int goldenBagCount;
    public int raceTotalObjects;
    public int raceTotalWeapons;
    public bool noAds;
    public int raceWeaponsIndex;
    public int raceLives;
    public int raceWeaponSaveIndex;

    public ushort[] subscriptionWeapons;
    public bool anySubscriptionWasActivated;

    public int fightLevel;
    public int maxFightLevel;

    public int boomLevel;
    public int maxBoomLevel;
    public int boomRocketsCount;

    public bool premiumWasActivated;

    public CloudSave()
    {

    }

    /// <summary>
    /// All six arguments must be non-null. The six lists read here, five from data and
    /// subscriptionWeapons from data5, must be non-null too, because each loop reads its Count.
    /// </summary>
    public CloudSave(PlayerData data, 
                    PlayerDataU2 data2, 
                    PlayerDataU4 data4, 
                    PlayerDataU5 data5,
                    PlayerDataU7 data7,
                    PlayerDataU8 data8)
    {
        version = 1;

        coins = data.coins;
        treesMaxHeight = data.treesMaxHeight;
        treesFlagHeight = data.treesFlagHeight;
        endlessTotalObjects = data.endlessTotalObjects;
        meditationMaxThrust = data.meditationMaxThrust;
        targetMaxCombo = data.targetMaxCombo;

        gachaOpenCount = data.gachaOpenCount;
        gachaWeaponsCount = data.gachaWeaponsCount;

        dailyPrizeDay = data4.dailyPrizeDay;
        throws = data.throws;
        allEarnedCoins = data2.allEarnedCoins;
        droneKickedCount = data2.droneKickedCount;
        goldenBagCount = data2.goldenBagCount;
        raceTotalObjects = data2.raceTotalObjects;
        raceTotalWeapons = data2.raceTotalWeapons;
        noAds = data.noAds;
        raceWeaponsIndex = data2.raceWeaponsIndex;
        raceLives = data2.raceLives;
        raceWeaponSaveIndex = data2.raceWeaponSaveIndex;
        anySubscriptionWasActivated = data5.anySubscriptionWasActivated;

        fightLevel = data4.fightLevel;
        maxFightLevel = data4.maxFightLevel;

        boomLevel = data7.boomLevel;
        maxBoomLevel = data7.maxBoomLevel;
        boomRocketsCount = data7.boomRocketsCount;

        premiumWasActivated = data8.premiumWasActivated;

        // The cast does no range check. In the default unchecked context an out-of-range int
        // wraps, so 70000 is stored as 4464 and -1 as 65535.
        basicWeapons = new ushort[data.basicWeapons.Count];
        for (int i = 0; i < data.basicWeapons.Count; i++)
        {
            basicWeapons[i] = (ushort)data.basicWeapons[i];
        }

        allWeapons = new ushort[data.allWeapons.Count];
        for (int i = 0; i < data.allWeapons.Count; i++)
        {
            allWeapons[i] = (ushort)data.allWeapons[i];
        }

        // Each ItemState is stored as a single byte. Under the same unchecked rule an underlying
        // value of 300 would wrap to 44.
        weaponStates = new byte[data.weaponStates.Count];
        for (int i = 0; i < data.weaponStates.Count; i++)
        {
            weaponStates[i] = (byte)data.weaponStates[i];
        }

        // A float-to-ushort cast drops the fractional part toward zero, so a price of 12.9 is
        // stored as 12. A float outside 0 to 65535 gives an unspecified result in an unchecked
        // context.
        weaponsAdsPrice = new ushort[data.weaponsAdsPrice.Count];
        for (int i = 0; i < data.weaponsAdsPrice.Count; i++)
        {
            weaponsAdsPrice[i] = (ushort)data.weaponsAdsPrice[i];
        }

        achivmentStates = new byte[data.achivmentStates.Count];
        for (int i = 0; i < data.achivmentStates.Count; i++)
        {
            achivmentStates[i] = (byte)data.achivmentStates[i];
        }

        // This list comes from data5, not from data like the lists above.
        subscriptionWeapons = new ushort[data5.subscriptionWeapons.Count];
        for (int i = 0; i < data5.subscriptionWeapons.Count; i++)
        {
            subscriptionWeapons[i] = (ushort)data5.subscriptionWeapons[i];
        }
    }
}

/// <summary>
/// There is no constructor besides the implicit one, so the flag is false until it is set or
/// deserialized.
/// </summary>
[Serializable]
public class FlippyFriendsSyncData
{
    public bool isFlippyFriendsPlayed;
}

[Serializable]
public class FlippyKnifeSyncData
{
    public bool isCrossPromoTaskCompleted;
    public bool isFlippyKnifePlayed;

    /// <summary>
    /// There is no parameterless constructor, so an instance is built from a PlayerDataU7. The
    /// first flag is copied from one of its fields.
    /// </summary>
    public FlippyKnifeSyncData(PlayerDataU7 playerDataU7)
    {
        isCrossPromoTaskCompleted = playerDataU7.isTacticoolReceived;
        // Set to true on every construction, whatever the argument holds.
        isFlippyKnifePlayed = true;
    }
}
