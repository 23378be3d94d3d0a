/*
 * Serializable save record for one player. It holds coins, per-mode records and throw counts,
 * timestamps, owned weapons and their states, achievement states, purchase flags, endless-mode
 * restore data, tutorial flags and the chosen language. It has no methods; other code fills and
 * reads the fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Utilities;

[Serializable]
public class PlayerData
{
    /// <summary>
    /// Starts at 1 for a newly constructed object; fields without an initializer start at their
    /// type defaults, so every list here is null until it is assigned.
    /// </summary>
    public int saveVersion = 1;
    //coins for player can use in game
    public int coins;
    //coins which player buy
    public int purchasedCoins;
    //player achive stat
    public float treesMaxHeight;
    public float treesFlagHeight;
    public int endlessTotalObjects;
    public int meditationMaxThrust;
    public int targetMaxCombo;
    //time-data
    public System.DateTime lastGachaSpinDate;
    public System.DateTime lastBeesFalling;
    public System.DateTime lastShopGetCoins;
    public System.DateTime lastNewSale;
    public System.DateTime lastEndlessNewRecordShare;
    //statistic
    public int gachaOpenCount;
    public int gachaWeaponsCount;
    //weapons 
    public List<int> basicWeapons;
    public List<int> allWeapons;
    public int throws;
    public int meditationThrows;
    public int treesThrows;
    public int endleesThrows;
    public int targetThrows;
    public int rowThrows;
    public int gameVisit;
    //states
    public List<ItemState> weaponStates;
    public List<bool> weaponsNovelty;
    public List<bool> weaponsSale;
    public List<float> weaponsAdsPrice;
    //achivs
    public List<AchivmentState> achivmentStates;
    //purchases
    public bool noAds = false;
    public bool starterPack = false;
    public bool weaponsPack1 = false;
    public bool weaponsPack2 = false;
    public bool weaponsPack3 = false;
    public bool weaponsPack4 = false;
    public bool weaponsPack5 = false;
    public bool weaponsPack6 = false;
    // golden bag
    public int genCountEndless;
    public int endlessThrustCountFromGoldenBag;
    /// <summary>
    /// Nullable, so null means no previous endless position is stored.
    /// </summary>
    public float? prevPosEndless = null;
    public string lastEndlessThrustedPlatformName;
    public List<SerializableVector3> activePoolEndlessPos;
    public List<string> activePoolEndlessName;
    public List<string> endlessGoldenBagPlatformsName;
    // tutor
    public bool mediationTutor = false;
    public bool endlessTutor = false;
    public bool treesTutor = false;
    public bool targetTutor = false;
    public bool buyNewKnifeTutor = false;
    /// <summary>
    /// Has no initializer but still starts false, the bool default, like the flags around it.
    /// </summary>
    public bool collectComboTutor;
    public bool nextTapTutor = false;
    public bool shopFirstTutor = false;
    public bool shopSecondTutor = false;
    public bool shopThirdTutor = false;
    public bool newModsTutor = false;
    public bool gotoNextModsTutor = false;
    public bool fullTutor = false;
    public bool firstSwipeKnife = false;
    public bool swipeTutor = false;
    //language
    public string language;
}
