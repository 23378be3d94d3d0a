/*
 * Declares further serializable save records, each a plain group of fields with defaults. They
 * cover settings and purchase flags, reward-video and race restore state, social and daily-prize
 * data, subscription and premium weapon lists, per-mode throw and stick counters, per-mode
 * complexity values, subscription tracking info and daily quest saves. None of them has behaviour;
 * other code fills and reads them.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Utilities;
using UnityEngine;

/// <summary>
/// Empty class with the file's name; it holds no data.
/// </summary>
public class PlayerDataClasses {}

[System.Serializable]
public class PlayerDataU1
{
    public bool sound = true;
    public bool music = true;
    public bool drag = true;
    public bool smile = true;
    // weapon packs
    public bool weaponsPack7 = false;
    public bool weaponsPack10 = false;
    public bool weaponsPack11 = false;
    public bool weaponsPack12 = false;
    public bool weaponsPack13 = false;
    // coin packs
    public bool coinsPack1 = false;
    public bool coinsPack2 = false;
    public bool coinsPack3 = false;
}

[System.Serializable]
public class PlayerDataU2
{
    public List<string> promocodes = new List<string>(); 
    /// <summary>
    /// A DateTime is assigned directly, so JsonDateTime converts implicitly from DateTime; the
    /// starting value is a fixed past date.
    /// </summary>
    public JsonDateTime lastRewardVideoWatching = new DateTime(2000, 01, 01);
    /// <summary>
    /// The minutes value starts at 60, and the counters after it start at 0.
    /// </summary>
    public int nextRewardVideoWatchingMinutes = 60;
    public int rewardVideoWatchingCount = 0;
    public int allEarnedCoins = 0;
    public int droneKickedCount = 0;
    public int goldenBagCount = 0;
    public int raceTotalObjects = 0;
    public int raceTotalWeapons = 0;
    public int genCountRace = 0;
    public JsonNullableFloat prevPosRace;
    public string lastRaceThrustedPlatformName = string.Empty;
    public List<SerializableVector3> activePoolRacePos = new List<SerializableVector3>();
    public List<string> activePoolRaceName = new List<string>();
    public int raceWeaponsIndex = 0;
    public int raceWeaponSaveIndex = 0;
    public int raceLives = 0;
    public bool raceTutor = true;
    public bool updateInfo = false;
}

[System.Serializable]
public class PlayerDataU3
{   
    // weapon packs
    public bool weaponsPack8 = false;
    // social authorization
    public bool skipSocialAuthenticate = false;
    public bool allowUpload = false;
}

[System.Serializable]
public class PlayerDataU4
{
    // daily prize
    public int dailyPrizeDay = 0;
    /// <summary>
    /// Starts at the same fixed past date as lastRewardVideoWatching in PlayerDataU2, while
    /// dailyPrizeDay starts at 0.
    /// </summary>
    public JsonDateTime dailyPrizeLastDay = new DateTime(2000, 01, 01);
    // weapon packs
    public bool weaponsPack9 = false;
    // unlock fight progress
    public int fightLevel;
    public int maxFightLevel;
    public bool fightLevelUnlocked = false;
    // statistic
    public int updateInfoVersion = 0;
}

[System.Serializable]
public class PlayerDataU5
{
    // race scissors
    public int raceScissors;
    /// <summary>
    /// Starts as an empty list rather than null, as do promocodes and the race pool lists in
    /// PlayerDataU2 and premiumWeapons in PlayerDataU8.
    /// </summary>
    public List<int> subscriptionWeapons = new List<int>();
    public bool anySubscriptionWasActivated = false;
    // weapon packs
    public bool weaponsPack14 = false;
    public bool weaponsPack15 = false;
    // coin packs
    public bool coinsPack4 = false;
}

[System.Serializable]
public class PlayerDataU6
{
    public bool policyAgree = false;
    /// <summary>
    /// No initializer, so date holds JsonDateTime's own default.
    /// </summary>
    public JsonDateTime date;
}

[System.Serializable]
public class PlayerDataU7
{
    // boom
    public int boomLevel;
    public int maxBoomLevel;
    public int boomRocketsCount;
    public bool attemptsPower = false;
    // tacticool
    public bool isTacticoolReceived = false;
    // offerwall
    public int offerwallTotalCoins = 0;
}

[System.Serializable]
public class PlayerDataU8
{
    // new sub weapons
    public List<int> premiumWeapons = new List<int>();
    public bool premiumWasActivated = false;
    // weapon packs
    public bool weaponsPack15 = false;
    // hidden offer
    public JsonDateTime awardingSubscriptionTime;
}

[System.Serializable]
public class PlayerDataU9
{
    // profit throws
    public int allThrows;
    public int allSuccesfullSticks;
    public int comboThrows;
    public int comboSuccesfullSticks;
    public int arcadeThrows;
    public int arcadeSuccesfullSticks;
    public int climbThrows;
    public int climbSuccesfullSticks;
    public int targetThrows;
    public int targetSuccesfullSticks;
    public int raceThrows;
    public int raceSuccesfullSticks;
    public int fightThrows;
    public int fightSuccesfullSticks;
    public int boomThrows;
    public int boomSuccesfullSticks;
    public bool isMadeIAP = false;
}

[System.Serializable]
public class PlayerDataU10
{
    // weapon packs
    public bool weaponsPack16 = false;
}

[System.Serializable]
public class PlayerComplexity
{
    //complexity for player for each mode
    public float comboComplexitySticks;
    /// <summary>
    /// Each mode pairs a Sticks value starting at 0 with a NotSticks value starting at 100, for
    /// combo, arcade, climb, target, race, fight and boom alike.
    /// </summary>
    public float comboComplexityNotSticks = 100;
    public float arcadeComplexitySticks;
    public float arcadeComplexityNotSticks = 100;
    public float climbComplexitySticks;
    public float climbComplexityNotSticks = 100;
    public float targetComplexitySticks;
    public float targetComplexityNotSticks = 100;
    public float raceComplexitySticks;
    public float raceComplexityNotSticks = 100;
    public float fightComplexitySticks;
    public float fightComplexityNotSticks = 100;
    public float boomComplexitySticks;
    public float boomComplexityNotSticks = 100;
}

[System.Serializable]
public class SubscriptionTrackInfo 
{
    public JsonDateTime billingTime;
    /// <summary>
    /// Starts false for a new record; the fields after it hold the price, product, currency and
    /// transaction of one billing.
    /// </summary>
    public bool isAlreadyTracked = false;
    //revenue parameter
    public double unitPrice;
    public string productId;
    public string currencyCode;
    public string transactionId;
}

[System.Serializable]
public class DailyQuestsSaveData
{
    public JsonDateTime updateDate;
    /// <summary>
    /// Both lists start empty rather than null, and totalRewardReceived starts false.
    /// </summary>
    public List<CurrentDayQuestSavedData> currentDayQuests = new List<CurrentDayQuestSavedData>();
    public List<DailyQuestCardSaveData> currentDayCards = new List<DailyQuestCardSaveData>();
    public bool totalRewardReceived = false;
}
