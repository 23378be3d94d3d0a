/*
 * Registers default Remote Config values in Awake, then fetches from the server in a coroutine and
 * activates the result. EventManager.RemoteConfigFetched is raised only on success.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.RemoteConfig;
using UnityEngine;

public class FirebaseRemoteConfigControl : MonoBehaviour
{
	private void Awake()
	{
		Dictionary<string, object> defaults = new Dictionary<string, object>();
		defaults.Add("NeedShowOfferwall", false);
		defaults.Add("StoreVersion", 0);
		defaults.Add("OnFocusAdsTime", 5);
		defaults.Add("RewardedVideoPortion", 0);
		defaults.Add("RewardedVideoPauseMinutes", 0);
		defaults.Add("OnFocusSubscriptionPopUpTime", 0);
		defaults.Add("SubscriptionForGoodUsers", false);
		defaults.Add("SubscriptionColdStart", true);
		defaults.Add("Subscription15Losing", false);
		defaults.Add("SubscriptionStart", true);
		defaults.Add("SubscriptionOnFocus", false);
		defaults.Add("InstallRewardKnifeNumber", 95);
		defaults.Add("WeaponPacksStates", string.Empty);
		defaults.Add("LimitedTimeOfferData", string.Empty);
		defaults.Add("InterstitialGameOverData", "{\"androidFirstCall\":30,\"androidNextCall\":60,\"iosFirstCall\":35,\"iosNextCall\":70}");
		// Defaults are set before fetching because they are what lookups return until fetched
		// values are activated.
		FirebaseRemoteConfig.SetDefaults(defaults);
		FetchRemoteConfig();
	}

	private void FetchRemoteConfig()
	{
		StartCoroutine(Fetch());
	}

	private IEnumerator Fetch()
	{
		// A zero cache expiration asks for fresh values on every fetch instead of reusing cached
		// ones.
		Task task = FirebaseRemoteConfig.FetchAsync(System.TimeSpan.Zero);
		// Polls the task once per frame, so the coroutine resumes on Unity's main thread.
		yield return new WaitUntil(() => task.IsCompleted);
		bool activated;
		// Cancelled or failed fetches skip activation, so the defaults or earlier activated values
		// stay in use.
		if (task.IsCanceled)
		{
			Debug.LogError("Fetch config was canceled.");
		}
		else if (task.IsFaulted)
		{
			Debug.LogError("Fetch encountered an error: " + task.Exception);
		}
		else
		{
			activated = FirebaseRemoteConfig.ActivateFetched();
			print("Fetch config was activated. " + activated);
			EventManager.RemoteConfigFetched();
		}
	}
}
