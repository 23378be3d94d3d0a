/*
 * Caches the GameManager in Awake; GetUpdateVersion returns early when the GameManager reports no
 * internet connection.
 */
using UnityEngine;

public class FirebaseRealtimeDatabaseControl : MonoBehaviour
{
	[SerializeField]
	private int currentUpdate;

	private GameManager gameManager;

	private WaitForSeconds wait1s;

	private string versionId = "Android";

	private void Awake()
	{
		gameManager = ServiceProvider.GameManager;
	}

	public void GetUpdateVersion()
	{
		if (!gameManager.IsInternetAvaliable())
		{
			return;
		}
	}
}
