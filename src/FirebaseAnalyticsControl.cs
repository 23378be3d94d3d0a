using Firebase.Analytics;
using Scripts.Utilities;
using UnityEngine;

/// <summary>
/// Sends gameplay and menu events to Firebase Analytics; most events carry the same five
/// player-state parameters read at the moment of logging.
/// </summary>
public class FirebaseAnalyticsControl : Singleton<FirebaseAnalyticsControl>
{
	private bool send;

	private BasicUserProperties basicUserProperties;

	private GameManager gameManager;

	private const string noAdsTrue = "true";

	private const string noAdsFalse = "false";

	private const string madeInAppTrue = "true";

	private const string madeInAppFalse = "false";

	private void Awake()
	{
		// Collection is switched on at startup, so events logged before any consent handling
		// elsewhere are still recorded.
		FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
		// Reading Instance here only touches the singleton; the local is never used.
		FirebaseAnalyticsControl instance = Singleton<FirebaseAnalyticsControl>.Instance;
		basicUserProperties = new BasicUserProperties();
		gameManager = ServiceProvider.GameManager;
		// Every public logging method checks this flag, so events are dropped until Awake has run.
		send = true;
	}

	/// <summary>
	/// Each read refreshes the shared object from current player data, so values reflect the moment
	/// of logging rather than a cached snapshot.
	/// </summary>
	private BasicUserProperties BasicUserProperties
	{
		get
		{
			basicUserProperties.goldAmount = gameManager.playerData.coins;
			basicUserProperties.noAdsStatus = ((!gameManager.playerData.noAds) ? "false" : "true");
			// One is added to the owned weapon count, so a player with an empty list still reports
			// 1 available knife.
			basicUserProperties.knivesAvailable = gameManager.playerData.allWeapons.Count + 1;
			basicUserProperties.throws = gameManager.playerDataU9.allThrows;
			basicUserProperties.succesfullSticks = gameManager.playerDataU9.allSuccesfullSticks;
			basicUserProperties.madeInAppPurchase = ((!gameManager.playerDataU9.isMadeIAP) ? "false" : "true");
			return basicUserProperties;
		}
	}

	/// <summary>
	/// The array must hold at least five slots; indices 0 to 4 are overwritten and a shorter array
	/// throws.
	/// </summary>
	private void AddBaseProperties(Parameter[] parametrs)
	{
		// Each parameter re-reads the property getter, so all six fields are recomputed five times
		// per event.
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
			Parameter[] array = new Parameter[5];
			AddBaseProperties(array);
			FirebaseAnalytics.LogEvent("ComboModeThrowKnife", array);
		}
	}

	public void ComboModeThrowKnifeStickedSuccesfull()
	{
		if (send)
		{
			Parameter[] array = new Parameter[5];
			AddBaseProperties(array);
			FirebaseAnalytics.LogEvent("ComboModeThrowKnifeStickedSuccesfull", array);
		}
	}

	public void ArcadeModeThrowKnife()
	{
		if (send)
		{
			Parameter[] array = new Parameter[5];
			AddBaseProperties(array);
			FirebaseAnalytics.LogEvent("ArcadeModeThrowKnife", array);
		}
	}

	public void ArcadeModeThrowKnifeStickedSuccesfull()
	{
		if (send)
		{
			Parameter[] array = new Parameter[5];
			AddBaseProperties(array);
			FirebaseAnalytics.LogEvent("ArcadeModeThrowKnifeStickedSuccesfull", array);
		}
	}

	public void ClimbModeThrowKnife()
	{
		if (send)
		{
			Parameter[] array = new Parameter[5];
			AddBaseProperties(array);
			FirebaseAnalytics.LogEvent("ClimbModeThrowKnife", array);
		}
	}

	public void ClimbModeThrowKnifeStickedSuccesfull()
	{
		if (send)
		{
			Parameter[] array = new Parameter[5];
			AddBaseProperties(array);
			FirebaseAnalytics.LogEvent("ClimbModeThrowKnifeStickedSuccesfull", array);
		}
	}

	public void TargetModeThrowKnife()
	{
		if (send)
		{
			Parameter[] array = new Parameter[5];
			AddBaseProperties(array);
			FirebaseAnalytics.LogEvent("TargetModeThrowKnife", array);
		}
	}

	public void TargetModeThrowKnifeStickedSuccesfull()
	{
		if (send)
		{
			Parameter[] array = new Parameter[5];
			AddBaseProperties(array);
			FirebaseAnalytics.LogEvent("TargetModeThrowKnifeStickedSuccesfull", array);
		}
	}

	public void RaceModeThrowKnife()
	{
		if (send)
		{
			Parameter[] array = new Parameter[5];
			AddBaseProperties(array);
			FirebaseAnalytics.LogEvent("RaceModeThrowKnife", array);
		}
	}

	public void RaceModeThrowKnifeStickedSuccesfull()
	{
		if (send)
		{
			Parameter[] array = new Parameter[5];
			AddBaseProperties(array);
			FirebaseAnalytics.LogEvent("RaceModeThrowKnifeStickedSuccesfull", array);
		}
	}

	public void FightModeThrowKnife()
	{
		if (send)
		{
			Parameter[] array = new Parameter[5];
			AddBaseProperties(array);
			FirebaseAnalytics.LogEvent("FightModeThrowKnife", array);
		}
	}

	public void FightModeThrowKnifeStickedSuccesfull()
	{
		if (send)
		{
			Parameter[] array = new Parameter[5];
			AddBaseProperties(array);
			FirebaseAnalytics.LogEvent("FightModeThrowKnifeStickedSuccesfull", array);
		}
	}

	public void BoomModeThrowKnife()
	{
		if (send)
		{
			Parameter[] array = new Parameter[5];
			AddBaseProperties(array);
			FirebaseAnalytics.LogEvent("BoomModeThrowKnife", array);
		}
	}

	public void BoomModeThrowKnifeStickedSuccesfull()
	{
		if (send)
		{
			Parameter[] array = new Parameter[5];
			AddBaseProperties(array);
			FirebaseAnalytics.LogEvent("BoomModeThrowKnifeStickedSuccesfull", array);
		}
	}

	public void FightModeClickInvite()
	{
		if (send)
		{
			Parameter[] array = new Parameter[5];
			AddBaseProperties(array);
			FirebaseAnalytics.LogEvent("InviteFightModeClickInvite", array);
		}
	}

	public void FightModeClickNextMode()
	{
		if (send)
		{
			Parameter[] array = new Parameter[5];
			AddBaseProperties(array);
			FirebaseAnalytics.LogEvent("InviteFightModeClickNextMode", array);
		}
	}

	public void FightModeBannerClick()
	{
		if (send)
		{
			Parameter[] array = new Parameter[5];
			AddBaseProperties(array);
			FirebaseAnalytics.LogEvent("FightModeBannerClickBanner", array);
		}
	}

	public void FirstChooseMode(GameMode mode)
	{
		if (!send)
		{
			return;
		}
		// A mode other than Endless or Boom leaves the name empty, and an empty event name is
		// still passed to LogEvent.
		string empty = string.Empty;
		switch (mode)
		{
		case GameMode.Endless:
			empty = "FirstChooseModeScreenClickArcade";
			break;
		case GameMode.Boom:
			empty = "FirstChooseModeScreenClickBoom";
			break;
		}
		Parameter[] array = new Parameter[5];
		AddBaseProperties(array);
		FirebaseAnalytics.LogEvent(empty, array);
	}

	public void ModeClickBadges(GameMode mode)
	{
		if (!send)
		{
			return;
		}
		// Modes not listed in the switch fall through with an empty event name, which is logged as
		// is.
		string empty = string.Empty;
		switch (mode)
		{
		case GameMode.Endless:
			empty = "ArcadeModeClickBadges";
			break;
		case GameMode.Meditation:
			empty = "ComboModeClickBadges";
			break;
		case GameMode.Trees:
			empty = "ClimbModeClickBadges";
			break;
		case GameMode.Target:
			empty = "TargetModeClickBadges";
			break;
		case GameMode.Race:
			empty = "RaceModeClickBadges";
			break;
		case GameMode.Fight:
			empty = "FightModeClickBadges";
			break;
		case GameMode.Boom:
			empty = "BoomModeClickBadges";
			break;
		}
		Parameter[] array = new Parameter[5];
		AddBaseProperties(array);
		FirebaseAnalytics.LogEvent(empty, array);
	}

	public void ModeClickKnifes(GameMode mode)
	{
		if (!send)
		{
			return;
		}
		string empty = string.Empty;
		switch (mode)
		{
		case GameMode.Endless:
			empty = "ArcadeModeClickKnifes";
			break;
		case GameMode.Meditation:
			empty = "ComboModeClickKnifes";
			break;
		case GameMode.Trees:
			empty = "ClimbModeClickKnifes";
			break;
		case GameMode.Target:
			empty = "TargetModeClickKnifes";
			break;
		case GameMode.Race:
			empty = "RaceModeClickKnifes";
			break;
		case GameMode.Fight:
			empty = "FightModeClickKnifes";
			break;
		case GameMode.Boom:
			empty = "BoomModeClickKnifes";
			break;
		}
		Parameter[] array = new Parameter[5];
		AddBaseProperties(array);
		FirebaseAnalytics.LogEvent(empty, array);
	}

	public void ModeClickShop(GameMode mode)
	{
		if (!send)
		{
			return;
		}
		string empty = string.Empty;
		switch (mode)
		{
		case GameMode.Endless:
			empty = "ArcadeModeClickShop";
			break;
		case GameMode.Meditation:
			empty = "ComboModeClickShop";
			break;
		case GameMode.Trees:
			empty = "ClimbModeClickShop";
			break;
		case GameMode.Target:
			empty = "TargetModeClickShop";
			break;
		case GameMode.Race:
			empty = "RaceModeClickShop";
			break;
		case GameMode.Fight:
			empty = "FightModeClickShop";
			break;
		case GameMode.Boom:
			empty = "BoomModeClickShop";
			break;
		}
		Parameter[] array = new Parameter[5];
		AddBaseProperties(array);
		FirebaseAnalytics.LogEvent(empty, array);
	}

	/// <summary>
	/// Logs the stage twice: once as a parameter on a shared event and once folded into the event
	/// name itself, e.g. stage 3 gives "tutorial_stage_3".
	/// </summary>
	public void TutorialEvent(int stage)
	{
		if (send)
		{
			FirebaseAnalytics.LogEvent("Tutorial", "Stage", stage);
			FirebaseAnalytics.LogEvent("tutorial_stage_" + stage);
		}
	}

	/// <summary>
	/// The weapon name becomes part of an event name, so it must contain only characters Firebase
	/// accepts in event names.
	/// </summary>
	public void WeaponAdsEvent(string name)
	{
		if (send)
		{
			FirebaseAnalytics.LogEvent("WeaponAds", "Name", name);
			FirebaseAnalytics.LogEvent("weaponAds_" + name);
		}
	}

	public void WeaponPackEvent(int id)
	{
		if (send)
		{
			FirebaseAnalytics.LogEvent("WeaponPack", "Number", id);
			FirebaseAnalytics.LogEvent("weaponPack_" + id);
		}
	}

	/// <summary>
	/// The caller's string is used directly as the event name, and only two parameters are attached
	/// instead of the usual five.
	/// </summary>
	public void PremiumMembershipPlacementEvent(string name)
	{
		if (send)
		{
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

	/// <summary>
	/// Averages the complexity ratio over modes whose ratio exceeds 0.01 and buckets the result
	/// into low, medium or high.
	/// </summary>
	public void ComplexityEvent()
	{
		if (!send)
		{
			return;
		}
		int num = 0;
		float num2 = 0f;
		float modeComplexityRatio = gameManager.GetModeComplexityRatio(GameMode.Meditation);
		float modeComplexityRatio2 = gameManager.GetModeComplexityRatio(GameMode.Endless);
		float modeComplexityRatio3 = gameManager.GetModeComplexityRatio(GameMode.Trees);
		float modeComplexityRatio4 = gameManager.GetModeComplexityRatio(GameMode.Target);
		float modeComplexityRatio5 = gameManager.GetModeComplexityRatio(GameMode.Race);
		float modeComplexityRatio6 = gameManager.GetModeComplexityRatio(GameMode.Fight);
		float modeComplexityRatio7 = gameManager.GetModeComplexityRatio(GameMode.Boom);
		// Ratios of 0.01 or below count as unplayed and are left out of both the sum and the
		// count.
		if (modeComplexityRatio > 0.01f)
		{
			num++;
			num2 += modeComplexityRatio;
		}
		if (modeComplexityRatio2 > 0.01f)
		{
			num++;
			num2 += modeComplexityRatio2;
		}
		if (modeComplexityRatio3 > 0.01f)
		{
			num++;
			num2 += modeComplexityRatio3;
		}
		if (modeComplexityRatio4 > 0.01f)
		{
			num++;
			num2 += modeComplexityRatio4;
		}
		if (modeComplexityRatio5 > 0.01f)
		{
			num++;
			num2 += modeComplexityRatio5;
		}
		if (modeComplexityRatio6 > 0.01f)
		{
			num++;
			num2 += modeComplexityRatio6;
		}
		if (modeComplexityRatio7 > 0.01f)
		{
			num++;
			num2 += modeComplexityRatio7;
		}
		// If no mode passes the threshold nothing is logged, which also avoids dividing by zero.
		if (num != 0)
		{
			// Example: ratios 0.2, 0.5 and 0.8 average to 0.5, giving SkillCheckMedium; below 0.35
			// is Low and above 0.65 is High.
			float num3 = num2 / (float)num;
			string empty = string.Empty;
			empty = ((!(num3 < 0.35f)) ? ((!(num3 >= 0.35f) || !(num3 <= 0.65f)) ? ((!(num3 > 0.65f)) ? string.Empty : "SkillCheckHigh") : "SkillCheckMedium") : "SkillCheckLow");
			Parameter[] array = new Parameter[5];
			AddBaseProperties(array);
			FirebaseAnalytics.LogEvent(empty, array);
		}
	}
}
