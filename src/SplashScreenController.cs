/*
 * Keeps a splash screen up until store prices, cloud sync, ads and a steady frame rate are ready,
 * or until a time limit passes. It then offers a cloud restore if one was downloaded and shows the
 * banner. SceneLoader simply loads build index 1 asynchronously at start.
 */
using System.Collections;
using Firebase.Auth;
using UnityEngine;

public class SceneLoader : MonoBehaviour
{
	private void Start()
	{
		StartCoroutine(AsyncLoad());
	}

	private IEnumerator AsyncLoad()
	{
		var asyncLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(1);
		while (!asyncLoad.isDone)
		{
			yield return null;
		}
	}
}

public class SplashScreenController : MonoBehaviour
{
	[SerializeField] private GameObject splashScreenGo;
	[SerializeField] private float maxSplashScreenTime;
	
	private FirebaseStorageControl firebaseStorageControl;
	private IAPManager iAPManager;
	private AdsManager adsManager;
	private GameManager gameManager;
	private Coroutine LagTimeCoroutine;
	private GuiManager guiManager;
	private bool notLag;

	private void Awake()
	{
		firebaseStorageControl = ServiceProvider.FirebaseStorageControl;
		iAPManager = ServiceProvider.IAPManager;
		adsManager = ServiceProvider.AdsManager;
		gameManager = ServiceProvider.GameManager;
		guiManager = ServiceProvider.GuiManager;
		
		splashScreenGo.SetActive(true);
	}

	private void Start()
	{
		LagTimeCoroutine = StartCoroutine(LagTime());
		StartCoroutine(SplashScreenCoroutine());
	}

	private IEnumerator SplashScreenCoroutine()
	{
		yield return new WaitForSeconds(1f);
		
		var time = Time.time;
		// Each clause is a reason to keep waiting, and the loop ends when none holds or
		// maxSplashScreenTime has passed after the initial one-second wait.
		while (!iAPManager.IsPriceAvailable() || 
		      (firebaseStorageControl.Authenticated && !gameManager.playerDataU3.allowUpload && !firebaseStorageControl.Downloaded) ||
		      (firebaseStorageControl.Authenticated && !firebaseStorageControl.Synced) ||
		      (!gameManager.playerData.swipeTutor && !adsManager.Inited) ||
		      !IsGameNotLag())
		{
			if (Time.time - time >= maxSplashScreenTime)
			{
				break;
			}
			yield return null;
		}

		if (LagTimeCoroutine != null)
		{
			StopCoroutine(LagTimeCoroutine);
		}

		if (firebaseStorageControl.Downloaded)
		{
			guiManager.CloudSaveRestorePopUp();

			// The time limit does not cover this wait, which polls once a second until the restore
			// choice is made.
			while (guiManager.CloudRestoreActionWait)
				yield return new WaitForSeconds(1f);
		}
		
		if (adsManager.Inited)
		{
			adsManager.EnableBanner();
		}
		
		splashScreenGo.SetActive(false);
	}

	private IEnumerator LagTime()
	{
		var framesTime = 0f;
		var lagTimeFrames = 120;
		var averageFrameTime = 0f;
		while (true)
		{
			framesTime = 0f;
			for (var frame = 0; frame < lagTimeFrames; frame++)
			{
				framesTime += Time.deltaTime;
				yield return null;
			}

			averageFrameTime = framesTime / lagTimeFrames;
			// The average frame time over 120 frames must be at most 0.02 s; for example, 2.0 s in
			// total gives about 0.0167 s and passes. notLag starts false, so the splash waits at
			// least one full window unless it times out.
			notLag = averageFrameTime <= 0.02f;
		}
	}

	private bool IsGameNotLag()
	{
		return notLag;
	}
}
