/*
 * Asset, created from the editor menu, holding the strings that CheatController compares
 * case-insensitively with typed input: an admin key that unlocks the session, and one code for
 * each cheat action.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "CheatsData", menuName = "CheatsData")]
public class CheatsData : ScriptableObject
{
    /// <summary>
    /// Entering this value never runs an action by itself; it only enables the other codes.
    /// </summary>
    public string adminKey;

    public string resetCode;

    public string allKnivesCode;

    public string allAdsKnivesCode;

    public string allDonateKnivesCode;

    public string moneyCode;

    public string disableAdsCode;

    public string enableAdsCode;

    public string lockAllKnivesCode;

    public string showFpsCode;

    public string allAchievements;

    public string showAllKnivesPacks;

    public string skipFightInvites;

    public string addBoomRockets;

    public string addBoomAttempts;

    public string setRaceFinalKnife;

    public string skipGachaTime;

    public string achievementsKnives;

    public string dailyPrizeKnives;

    public string showComplexityCode;

    public string disableQuestsSkipAds;

    public string hideGui;
}
