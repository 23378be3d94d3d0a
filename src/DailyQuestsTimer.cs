/*
 * Shows a countdown to the next daily quest refresh on every active card label and refreshes the
 * quests once that moment has passed. On enable, Init compares the saved refresh time with the
 * clock and asks DailyQuestsControl to set quests if the time is due. It then starts Timer, which
 * updates the labels each second until the countdown ends and then calls Init again.
 */
using System;
using System.Collections;
using Scripts.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class DailyQuestsTimer : MonoBehaviour
{
	[SerializeField] private Text[] cardTexts;

	private DailyQuestsSaveData dailyQuestsSaveData;

	private WaitForSeconds wait1s;

	private void Awake()
	{
		dailyQuestsSaveData = ServiceProvider.GameManager.dailyQuestsSaveData;
		wait1s = new WaitForSeconds(1);
	}

	private void OnEnable()
	{
		Init();
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	public void Init()
	{
		var date = DateTime.Now;
		// A zero or negative remaining time means the refresh moment has passed.
		if ((dailyQuestsSaveData.updateDate - date).TotalSeconds <= 0)
		{
			Singleton<DailyQuestsControl>.Instance.SetQuests();
		}

		StartCoroutine(Timer());
	}

	private IEnumerator Timer()
	{
		var timeSpan = TimeSpan.MaxValue;
		do
		{
			timeSpan = dailyQuestsSaveData.updateDate - DateTime.Now;
			foreach (var text in cardTexts)
			{
				if (text.gameObject.activeInHierarchy)
				{
					// Only hours, minutes and seconds are shown, so whole days are dropped from
					// the display.
					text.text = $"{CheckZero(timeSpan.Hours)}:{CheckZero(timeSpan.Minutes)}:{CheckZero(timeSpan.Seconds)}";
				}
			}

			yield return wait1s;
		} while (timeSpan.TotalSeconds > 0);

		Init();
	}

	private string CheckZero(int value)
	{
		// Pads single digits to two characters, so 7 becomes "07" and 12 stays "12".
		return value < 10 ? $"0{value}" : $"{value}";
	}
}
