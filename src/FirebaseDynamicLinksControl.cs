/*
 * Caches the GameManager and, while subscribed between Start and OnDestroy, sets NeedInstallReward
 * on every dynamic link received, without reading the link itself.
 */
using System;
using Firebase.DynamicLinks;
using UnityEngine;

public class FirebaseDynamicLinksControl : MonoBehaviour
{
	private GameManager gameManager;

	private void Awake()
	{
		gameManager = ServiceProvider.GameManager;
	}

	private void Start()
	{
		DynamicLinks.DynamicLinkReceived += OnDynamicLink;
	}

	private void OnDestroy()
	{
		DynamicLinks.DynamicLinkReceived -= OnDynamicLink;
	}

	private void OnDynamicLink(object sender, EventArgs args)
	{
		Debug.LogFormat("Received dynamic link");
		gameManager.NeedInstallReward = true;
	}
}
