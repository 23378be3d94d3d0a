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

	private void Awake()
	{
		guiManager = ServiceProvider.GuiManager;
		animator = GetComponent<Animator>();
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
		// Each call starts its own timer, so a second notify can be hidden early by the first
		// timer.
		StartCoroutine(CloseNotifyPause());
		active = true;
	}

	public void CloseNotify()
	{
		// Guards against firing Exit twice when both the timer and a tap close the pop-up.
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
