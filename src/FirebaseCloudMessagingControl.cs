/*
 * Listens for Firebase Cloud Messaging tokens and messages between Start and OnDestroy. It logs
 * the registration token and turns a reward value in a message's data into coins granted through
 * the GameManager.
 */
using System;
using Firebase.Messaging;
using UnityEngine;

public class FirebaseCloudMessagingControl : MonoBehaviour
{
	private GameManager gameManager;

	private void Awake()
	{
		gameManager = ServiceProvider.GameManager;
	}

	public void Start()
	{
		FirebaseMessaging.TokenReceived += OnTokenReceived;
		FirebaseMessaging.MessageReceived += OnMessageReceived;
	}

	private void OnDestroy()
	{
		FirebaseMessaging.TokenReceived -= OnTokenReceived;
		FirebaseMessaging.MessageReceived -= OnMessageReceived;
	}

	public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
	{
		Debug.Log("Received Registration Token: " + token.Token);
	}

	public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
	{
		// The key "Reward" is tried first, then "reward"; a message with neither is only logged.
		if (!e.Message.Data.TryGetValue("Reward", out var value) && !e.Message.Data.TryGetValue("reward", out value))
		{
			Debug.Log("FCM value is unavailable");
		}
		else
		{
			ActivateReward(value);
		}
	}

	private void ActivateReward(string value)
	{
		// Convert.ToInt32 throws FormatException for non-numeric text and OverflowException
		// outside the int range, and the reward is not granted then.
		int coins = Convert.ToInt32(value);
		gameManager.CloudMessagingReward(coins);
	}
}
