/*
 * Shows a daily-quest completion banner through the Animator's Enter and Exit triggers and hides
 * it after pauseTime. The active flag keeps Exit from firing twice, whether the timer or a tap
 * closes the banner first. A tap closes the banner and asks GuiManager to open the quest panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DailyQuestNotifyControl : MonoBehaviour 
{
	[SerializeField]
	private Text notifyText;
	[SerializeField]
	private float pauseTime;

	private GuiManager guiManager;
	private Animator animator;
	private WaitForSeconds waitPause;
	private bool active;
	private Coroutine closeCoroutine;

	private void Awake()
	{
		guiManager = ServiceProvider.GuiManager;
		animator = GetComponent<Animator>();
		// One WaitForSeconds is cached and reused for every pause.
		waitPause = new WaitForSeconds(pauseTime);
	}

	public void ButtonOpenDailyQuests()
	{
		CloseNotify();
		guiManager.ButtonShowDailyQuests();
	}

	public void ShowDailyQuestNotify(string text)
	{
		SoundManager.Play("dailyQuestsComplete");
		notifyText.text = text;
		animator.SetTrigger("Enter");
		// A new notify restarts the timer, so it shows for the whole pause.
		if (closeCoroutine != null)
			StopCoroutine(closeCoroutine);
		closeCoroutine = StartCoroutine(CloseNotifyPause());
		active = true;
	}

	public void CloseNotify()
	{
		if (!active)
			return;
		animator.SetTrigger("Exit");
		active = false;
	}

	private IEnumerator CloseNotifyPause()
	{
		yield return waitPause;
		CloseNotify();
	}
}
