/*
 * Fires a machine gun at the current breakable objects after a rewarded ad, or straight away when
 * ads are removed, and then reloads on a growing timer. Reload sets ready. A short tap calls
 * GetShootingReward, which clears ready and starts Shooting. Shooting breaks each object in turn
 * and then starts Reload again. Disabling the gun stops both coroutines, the loop sound and the
 * effects and clears ready, so enabling it again begins a fresh reload.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class MachineGunControl : MonoBehaviour, IPointerUpHandler, IEventSystemHandler, IPointerDownHandler
{
	[SerializeField]
	private GameObject particlesBulletGo;

	[SerializeField]
	private GameObject particlesFireGo;

	[SerializeField]
	private float touchSens;

	[SerializeField]
	private float startTimeOut;

	private float ratioScreenY;

	private float timeOut;

	private GameManager gameManager;

	private BoomGeneration boomGeneration;

	private Animator animator;

	private WaitForSeconds wait05s;

	private WaitForSeconds wait1s;

	private WaitForSeconds wait2s;

	private WaitForSeconds wait10s;

	private bool ready;

	private Coroutine shootingCoroutine;

	private Coroutine reloadCoroutine;

	private int? soundLink;

	private void Awake()
	{
		animator = GetComponent<Animator>();
		gameManager = ServiceProvider.GameManager;
		boomGeneration = ServiceProvider.BoomGeneration;
		// This is integer division: a screen 1080 pixels tall gives 10, so the value is about one
		// hundredth of the screen height.
		ratioScreenY = Screen.height / 100;
		wait05s = new WaitForSeconds(0.5f);
		wait1s = new WaitForSeconds(1f);
		wait2s = new WaitForSeconds(2f);
		wait10s = new WaitForSeconds(10f);
		timeOut = startTimeOut;
	}

	private void OnEnable()
	{
		if (!ready && !gameManager.playerData.newModsTutor)
		{
			reloadCoroutine = StartCoroutine(Reload());
		}
	}

	private void OnDisable()
	{
		particlesBulletGo.SetActive(false);
		particlesFireGo.SetActive(false);
		ready = false;
		if (shootingCoroutine != null)
		{
			StopCoroutine(shootingCoroutine);
		}
		if (reloadCoroutine != null)
		{
			StopCoroutine(reloadCoroutine);
		}
		SoundManager.Stop(soundLink, false);
		soundLink = null;
	}

	/// <summary>
	/// Left empty on purpose, because Unity sends pointer up only to objects that also handle
	/// pointer down.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// A release counts as a tap only if the finger moved up or down no more than the limit.
		// With touchSens 5 and a ratio of 10, that is up to 50 pixels.
		if (ready && !(Mathf.Abs(eventData.position.y - eventData.pressPosition.y) > touchSens * ratioScreenY))
		{
			if (gameManager.IsRewardedVideoLoaded() && !gameManager.IsNoAdsPurchased())
			{
				gameManager.ShowRewardedVideo(GetShootingReward, "BoomMachineGun");
				gameManager.ShowNoadsPopUp();
			}
			else if (gameManager.IsNoAdsPurchased())
			{
				GetShootingReward();
			}
		}
	}

	private void GetShootingReward()
	{
		// Checked again because the ad callback can come later, after ready may have been cleared.
		if (ready)
		{
			ready = false;
			shootingCoroutine = StartCoroutine(Shooting());
			Scripts.Utilities.Singleton<DailyQuestsControl>.Instance.BoomGun();
		}
	}

	private IEnumerator Reload()
	{
		yield return new WaitForSeconds(timeOut);
		// Each reload with ads waits 10 seconds longer, up to 60. With startTimeOut 20 the waits
		// are 20, 30, 40, 50, 60, 60. With ads removed, the next wait is 60.
		timeOut = ((!gameManager.IsNoAdsPurchased()) ? Mathf.Clamp(timeOut + 10f, 0f, 60f) : 60f);
		particlesBulletGo.SetActive(false);
		particlesFireGo.SetActive(false);
		// The gun is offered only through an ad, so it checks every 10 seconds until an ad is
		// loaded.
		while (!gameManager.IsRewardedVideoLoaded() && !gameManager.IsNoAdsPurchased())
		{
			yield return wait10s;
		}
		ready = true;
		if (animator != null)
		{
			animator.SetTrigger("Ready");
		}
		SoundManager.Play("machineGunReload", null);
		// Cleared so that Shooting can start a new reload when it ends.
		reloadCoroutine = null;
	}

	private IEnumerator Shooting()
	{
		SoundManager.Play("machineGunReload", null);
		yield return wait2s;
		// The list is taken once, after the 2 second delay, and one object is hit every half
		// second.
		IBoomCrashedObjects[] nearestObjects = boomGeneration.GetCurrentCrashedObjects();
		if (animator != null)
		{
			animator.SetTrigger("Shooting");
		}
		if (gameManager.playerDataU1.sound)
		{
			soundLink = SoundManager.PlayLooped("machineGunFire", null, false);
		}
		particlesBulletGo.SetActive(true);
		particlesFireGo.SetActive(true);
		for (int i = 0; i < nearestObjects.Length; i++)
		{
			yield return wait05s;
			nearestObjects[i].BulletBreak();
			gameManager.CameraShake();
		}
		particlesBulletGo.SetActive(false);
		particlesFireGo.SetActive(false);
		SoundManager.Stop(soundLink, false);
		soundLink = null;
		if (animator != null)
		{
			animator.SetTrigger("Deactivate");
		}
		SoundManager.Play("machineGunCD", null);
		if (reloadCoroutine == null)
		{
			reloadCoroutine = StartCoroutine(Reload());
		}
	}
}
