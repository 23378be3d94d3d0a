/*
 * Sends Firebase Analytics events for game-mode throws and successful sticks, menu clicks,
 * tutorial steps, weapon unlocks, promotions and a skill estimate. Awake turns collection on,
 * creates one BasicUserProperties object, caches the GameManager and sets send. Every public
 * method checks send first, so calls made before Awake log nothing. Most events carry the same
 * five parameters, which AddBaseProperties fills by reading the BasicUserProperties getter. That
 * getter rewrites the shared object from current player data on each read. Event names are fixed
 * strings per method or are picked from a GameMode switch.
 */
using Firebase.Analytics;
using Scripts.Utilities;
using UnityEngine;

public class FirebaseAnalyticsControl : Singleton<FirebaseAnalyticsControl>
{
	/// <summary>
	/// Set true only in Awake; each public method returns without logging while it is false.
	/// </summary>
	private bool send;

	/// <summary>
	/// Single reused instance; the BasicUserProperties property overwrites its fields on every
	/// access rather than creating a new object.
	/// </summary>
	private BasicUserProperties basicUserProperties;

	private GameManager gameManager;

	private const string noAdsTrue = "true";

	private const string noAdsFalse = "false";

	private const string madeInAppTrue = "true";

	private const string madeInAppFalse = "false";

	private void Awake()
	{
		FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
		FirebaseAnalyticsControl instance = Singleton<FirebaseAnalyticsControl>.Instance;
		basicUserProperties = new BasicUserProperties();
		gameManager = ServiceProvider.GameManager;
		// Set last, after gameManager is assigned, so the getter cannot run against a null
		// gameManager once send is true.
		send = true;
	}

	private BasicUserProperties BasicUserProperties
	{
		// Copies coins, the two bool flags as the strings "true"/"false", throw and stick totals,
		// and a weapon count into the shared object. knivesAvailable is the weapon list count plus
		// one, e.g. 6 weapons give 7.
		get
		{
			basicUserProperties.goldAmount = gameManager.playerData.coins;
			basicUserProperties.noAdsStatus = ((!gameManager.playerData.noAds) ? noAdsFalse : noAdsTrue);
			basicUserProperties.knivesAvailable = gameManager.playerData.allWeapons.Count + 1;
			basicUserProperties.throws = gameManager.playerDataU9.allThrows;
			basicUserProperties.succesfullSticks = gameManager.playerDataU9.allSuccesfullSticks;
			basicUserProperties.madeInAppPurchase = ((!gameManager.playerDataU9.isMadeIAP) ? madeInAppFalse : madeInAppTrue);
			return basicUserProperties;
		}
	}

	/// <summary>
	/// Writes slots 0 to 4 of the caller's array, so it needs length 5 or more; a shorter array
	/// throws IndexOutOfRangeException. Each line reads the property again, refreshing from player
	/// data five times. madeInAppPurchase is not among these five.
	/// </summary>
	private void AddBaseProperties(Parameter[] parametrs)
	{
		parametrs[0] = new Parameter("GoldAmount", BasicUserProperties.goldAmount);
		parametrs[1] = new Parameter("NoAdsStatus", BasicUserProperties.noAdsStatus);
		parametrs[2] = new Parameter("KnifesAvalible", BasicUserProperties.knivesAvailable);
		parametrs[3] = new Parameter("AllThrowKnife", BasicUserProperties.throws);
		parametrs[4] = new Parameter("AllThrowKnifeStickedSuccesfull", BasicUserProperties.succesfullSticks);
	}

	public void ComboModeThrowKnife()
	{
		if (send)
		{
			// Every mode method below follows this pattern: a fresh five-slot array filled by
			// AddBaseProperties, then one event under a fixed name.
			Parameter[] parameters = new Parameter[5];
			AddBaseProperties(parameters);
			FirebaseAnalytics.LogEvent("ComboModeThrowKnife", parameters);
		}
	}

	public void ComboModeThrowKnifeStickedSuccesfull()
	{
		if (send)
		{
			Parameter[] parameters = new Parameter[5];
			AddBaseProperties(parameters);
			FirebaseAnalytics.LogEvent("ComboModeThrowKnifeStickedSuccesfull", parameters);
		}
	}

	public void ArcadeModeThrowKnife()
	{
		if (send)
		{
			Parameter[] parameters = new Parameter[5];
			AddBaseProperties(parameters);
			FirebaseAnalytics.LogEvent("ArcadeModeThrowKnife", parameters);
		}
	}

	public void ArcadeModeThrowKnifeStickedSuccesfull()
	{
		if (send)
		{
			Parameter[] parameters = new Parameter[5];
			AddBaseProperties(parameters);
			FirebaseAnalytics.LogEvent("ArcadeModeThrowKnifeStickedSuccesfull", parameters);
		}
	}

	public void ClimbModeThrowKnife()
	{
		if (send)
		{
			Parameter[] parameters = new Parameter[5];
			AddBaseProperties(parameters);
			FirebaseAnalytics.LogEvent("ClimbModeThrowKnife", parameters);
		}
	}

	public void ClimbModeThrowKnifeStickedSuccesfull()
	{
		if (send)
		{
			Parameter[] parameters = new Parameter[5];
			AddBaseProperties(parameters);
			FirebaseAnalytics.LogEvent("ClimbModeThrowKnifeStickedSuccesfull", parameters);
		}
	}

	public void TargetModeThrowKnife()
	{
		if (send)
		{
			Parameter[] parameters = new Parameter[5];
			AddBaseProperties(parameters);
			FirebaseAnalytics.LogEvent("TargetModeThrowKnife", parameters);
		}
	}

	public void TargetModeThrowKnifeStickedSuccesfull()
	{
		if (send)
		{
			Parameter[] parameters = new Parameter[5];
			AddBaseProperties(parameters);
			FirebaseAnalytics.LogEvent("TargetModeThrowKnifeStickedSuccesfull", parameters);
		}
	}

	public void RaceModeThrowKnife()
	{
		if (send)
		{
			Parameter[] parameters = new Parameter[5];
			AddBaseProperties(parameters);
			FirebaseAnalytics.LogEvent("RaceModeThrowKnife", parameters);
		}
	}

	public void RaceModeThrowKnifeStickedSuccesfull()
	{
		if (send)
		{
			Parameter[] parameters = new Parameter[5];
			AddBaseProperties(parameters);
			FirebaseAnalytics.LogEvent("RaceModeThrowKnifeStickedSuccesfull", parameters);
		}
	}

	public void FightModeThrowKnife()
	{
		if (send)
		{
			Parameter[] parameters = new Parameter[5];
			AddBaseProperties(parameters);
			FirebaseAnalytics.LogEvent("FightModeThrowKnife", parameters);
		}
	}

	public void FightModeThrowKnifeStickedSuccesfull()
	{
		if (send)
		{
			Parameter[] parameters = new Parameter[5];
			AddBaseProperties(parameters);
			FirebaseAnalytics.LogEvent("FightModeThrowKnifeStickedSuccesfull", parameters);
		}
	}

	public void BoomModeThrowKnife()
	{
		if (send)
		{
			Parameter[] parameters = new Parameter[5];
			AddBaseProperties(parameters);
			FirebaseAnalytics.LogEvent("BoomModeThrowKnife", parameters);
		}
	}

	public void BoomModeThrowKnifeStickedSuccesfull()
	{
		if (send)
		{
			Parameter[] parameters = new Parameter[5];
			AddBaseProperties(parameters);
			FirebaseAnalytics.LogEvent("BoomModeThrowKnifeStickedSuccesfull", parameters);
		}
	}

	public void FightModeClickInvite()
	{
		if (send)
		{
			Parameter[] parameters = new Parameter[5];
			AddBaseProperties(parameters);
			FirebaseAnalytics.LogEvent("InviteFightModeClickInvite", parameters);
		}
	}

	public void FightModeClickNextMode()
	{
		if (send)
		{
			Parameter[] parameters = new Parameter[5];
			AddBaseProperties(parameters);
			FirebaseAnalytics.LogEvent("InviteFightModeClickNextMode", parameters);
		}
	}

	public void FightModeBannerClick()
	{
		if (send)
		{
			Parameter[] parameters = new Parameter[5];
			AddBaseProperties(parameters);
			FirebaseAnalytics.LogEvent("FightModeBannerClickBanner", parameters);
		}
	}

	public void FirstChooseMode(GameMode mode)
	{
		if (!send)
		{
			return;
		}
		string eventName = string.Empty;
		// Only Endless and Boom are given a name in this switch.
		switch (mode)
		{
		case GameMode.Endless:
			eventName = "FirstChooseModeScreenClickArcade";
			break;
		case GameMode.Boom:
			eventName = "FirstChooseModeScreenClickBoom";
			break;
		}
		Parameter[] parameters = new Parameter[5];
		AddBaseProperties(parameters);
		FirebaseAnalytics.LogEvent(eventName, parameters);
	}

	public void ModeClickBadges(GameMode mode)
	{
		if (!send)
		{
			return;
		}
		string eventName = string.Empty;
		// Endless maps to the "Arcade" prefix, Meditation to "Combo" and Trees to "Climb"; the
		// other four modes use their own names.
		switch (mode)
		{
		case GameMode.Endless:
			eventName = "ArcadeModeClickBadges";
			break;
		case GameMode.Meditation:
			eventName = "ComboModeClickBadges";
			break;
		case GameMode.Trees:
			eventName = "ClimbModeClickBadges";
			break;
		case GameMode.Target:
			eventName = "TargetModeClickBadges";
			break;
		case GameMode.Race:
			eventName = "RaceModeClickBadges";
			break;
		case GameMode.Fight:
			eventName = "FightModeClickBadges";
			break;
		case GameMode.Boom:
			eventName = "BoomModeClickBadges";
			break;
		}
		Parameter[] parameters = new Parameter[5];
		AddBaseProperties(parameters);
		FirebaseAnalytics.LogEvent(eventName, parameters);
	}

	public void ModeClickKnifes(GameMode mode)
	{
		if (!send)
		{
			return;
		}
		string eventName = string.Empty;
		// Same mode-to-prefix mapping as ModeClickBadges.
		switch (mode)
		{
		case GameMode.Endless:
			eventName = "ArcadeModeClickKnifes";
			break;
		case GameMode.Meditation:
			eventName = "ComboModeClickKnifes";
			break;
		case GameMode.Trees:
			eventName = "ClimbModeClickKnifes";
			break;
		case GameMode.Target:
			eventName = "TargetModeClickKnifes";
			break;
		case GameMode.Race:
			eventName = "RaceModeClickKnifes";
			break;
		case GameMode.Fight:
			eventName = "FightModeClickKnifes";
			break;
		case GameMode.Boom:
			eventName = "BoomModeClickKnifes";
			break;
		}
		Parameter[] parameters = new Parameter[5];
		AddBaseProperties(parameters);
		FirebaseAnalytics.LogEvent(eventName, parameters);
	}

	public void ModeClickShop(GameMode mode)
	{
		if (!send)
		{
			return;
		}
		string eventName = string.Empty;
		// Same mode-to-prefix mapping as ModeClickBadges.
		switch (mode)
		{
		case GameMode.Endless:
			eventName = "ArcadeModeClickShop";
			break;
		case GameMode.Meditation:
			eventName = "ComboModeClickShop";
			break;
		case GameMode.Trees:
			eventName = "ClimbModeClickShop";
			break;
		case GameMode.Target:
			eventName = "TargetModeClickShop";
			break;
		case GameMode.Race:
			eventName = "RaceModeClickShop";
			break;
		case GameMode.Fight:
			eventName = "FightModeClickShop";
			break;
		case GameMode.Boom:
			eventName = "BoomModeClickShop";
			break;
		}
		Parameter[] parameters = new Parameter[5];
		AddBaseProperties(parameters);
		FirebaseAnalytics.LogEvent(eventName, parameters);
	}

	public void TutorialEvent(int stage)
	{
		if (send)
		{
			// Logs twice: once as "Tutorial" with a Stage parameter, and once with the stage in
			// the name, e.g. stage 3 gives "tutorial_stage_3". Neither event carries the base
			// properties.
			FirebaseAnalytics.LogEvent("Tutorial", "Stage", stage);
			FirebaseAnalytics.LogEvent("tutorial_stage_" + stage);
		}
	}

	public void WeaponAdsEvent(string name)
	{
		if (send)
		{
			FirebaseAnalytics.LogEvent("WeaponAds", "Name", name);
			// As in TutorialEvent, the value is also appended to the event name, e.g. "weaponAds_"
			// followed by the name.
			FirebaseAnalytics.LogEvent("weaponAds_" + name);
		}
	}

	public void WeaponPackEvent(int id)
	{
		if (send)
		{
			FirebaseAnalytics.LogEvent("WeaponPack", "Number", id);
			// For example, id 2 gives an extra event named "weaponPack_2".
			FirebaseAnalytics.LogEvent("weaponPack_" + id);
		}
	}

	public void PremiumMembershipPlacementEvent(string name)
	{
		if (send)
		{
			// The caller's string is the event name. Only purchase and ad status are sent, and
			// this is the one event that logs madeInAppPurchase.
			Parameter[] parameters = new Parameter[2]
			{
				new Parameter("MadeInAppPurchase", BasicUserProperties.madeInAppPurchase),
				new Parameter("NoAdsStatus", BasicUserProperties.noAdsStatus)
			};
			FirebaseAnalytics.LogEvent(name, parameters);
		}
	}

	public void GetDailyQuestsFinalReward()
	{
		if (send)
		{
			// This and the next three methods log events with no parameters.
			FirebaseAnalytics.LogEvent("GetDailyQuestsFinalReward");
		}
	}

	public void RewardedVideoSessionTarget()
	{
		if (send)
		{
			FirebaseAnalytics.LogEvent("RewardedVideoSessionTarget");
		}
	}

	public void FlippyFriendsPromoVideoClick()
	{
		if (send)
		{
			FirebaseAnalytics.LogEvent("FlippyFriendsPromoVideoClick");
		}
	}

	public void FlippyFriendsGetNewGameClick()
	{
		if (send)
		{
			FirebaseAnalytics.LogEvent("FlippyFriendsGetNewGameClick");
		}
	}

	public void ComplexityEvent()
	{
		if (!send)
		{
			return;
		}
		// Averages the complexity ratios of seven modes, skipping any at or below 0.01, and logs
		// one of three skill events.
		int countedModes = 0;
		float ratioSum = 0f;
		float meditationRatio = gameManager.GetModeComplexityRatio(GameMode.Meditation);
		float endlessRatio = gameManager.GetModeComplexityRatio(GameMode.Endless);
		float treesRatio = gameManager.GetModeComplexityRatio(GameMode.Trees);
		float targetRatio = gameManager.GetModeComplexityRatio(GameMode.Target);
		float raceRatio = gameManager.GetModeComplexityRatio(GameMode.Race);
		float fightRatio = gameManager.GetModeComplexityRatio(GameMode.Fight);
		float boomRatio = gameManager.GetModeComplexityRatio(GameMode.Boom);
		if (meditationRatio > 0.01f)
		{
			countedModes++;
			ratioSum += meditationRatio;
		}
		if (endlessRatio > 0.01f)
		{
			countedModes++;
			ratioSum += endlessRatio;
		}
		if (treesRatio > 0.01f)
		{
			countedModes++;
			ratioSum += treesRatio;
		}
		if (targetRatio > 0.01f)
		{
			countedModes++;
			ratioSum += targetRatio;
		}
		if (raceRatio > 0.01f)
		{
			countedModes++;
			ratioSum += raceRatio;
		}
		if (fightRatio > 0.01f)
		{
			countedModes++;
			ratioSum += fightRatio;
		}
		if (boomRatio > 0.01f)
		{
			countedModes++;
			ratioSum += boomRatio;
		}
		// If every ratio is at or below 0.01, nothing is logged.
		if (countedModes != 0)
		{
			float averageRatio = ratioSum / countedModes;
			// Below 0.35 gives SkillCheckLow, 0.35 to 0.65 inclusive gives SkillCheckMedium, and
			// above 0.65 gives SkillCheckHigh. Example: counted ratios 0.3, 0.5 and 0.7 sum to 1.5
			// and average 0.5, so SkillCheckMedium.
			string eventName = ((!(averageRatio < 0.35f)) ? ((!(averageRatio >= 0.35f) || !(averageRatio <= 0.65f)) ? ((!(averageRatio > 0.65f)) ? string.Empty : "SkillCheckHigh") : "SkillCheckMedium") : "SkillCheckLow");
			Parameter[] parameters = new Parameter[5];
			AddBaseProperties(parameters);
			FirebaseAnalytics.LogEvent(eventName, parameters);
		}
	}
}
