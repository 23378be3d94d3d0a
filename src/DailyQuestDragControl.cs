/*
 * Slides a daily-quest panel vertically between its starting offset and y = 0 while fading a black
 * overlay, driven by curve-timed coroutines, pointer drags and taps. Enabling the object starts
 * the open slide. Closing slides back to the starting offset, then deactivates the object and
 * shows the quest button again. Drags move the panel directly, and on release the swipe's duration
 * and the panel's position decide whether it reopens or closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class DailyQuestDragControl : MonoBehaviour 
{
	[SerializeField]
	private RectTransform movingGroupRect;
	[SerializeField]
	private Image fadeImage;
	[SerializeField]
	private GameObject dailyQuestButtonGo;
	[SerializeField]
	private AnimationCurve openCurve;
	[SerializeField]
	private AnimationCurve closeCurve;
	[SerializeField]
	private float closeFactor;
	[SerializeField]
	private float swipeCloseTime;
	[SerializeField]
	private float fadeTime;
	[SerializeField]
	private float fadeStrength;
	[SerializeField]
	private Canvas coinsCanvas;

	private GameObject thisGameObject;
	private Coroutine closeCoroutine;
	private Coroutine openCoroutine;
	private Coroutine fadeScreenCoroutine;
	private float openCurveLength;
	private float closeCurveLength;
	private float startPositionY;
	private float ratioScreenY;
	private float startSwipeTime;

	private void Awake() 
	{
		// A curve's duration is the time of its last key, so each curve needs at least one key.
		openCurveLength = openCurve.keys[openCurve.length - 1].time;
		closeCurveLength = closeCurve.keys[closeCurve.length - 1].time;
		startPositionY = movingGroupRect.anchoredPosition.y;
		thisGameObject = gameObject;
		// Scales pointer pixels so that a drag across the full screen height moves 1000 units; at
		// a height of 2000, a 40 px drag moves 20.
		ratioScreenY = 1000f / Screen.height;
	}

	private void OnEnable()
	{
		OpenDailyQuests();
	}

	private IEnumerator OpenCoroutine()
	{
		dailyQuestButtonGo.SetActive(false);
		// Starting from the current position lets an interrupted close or a drag continue
		// smoothly, and LerpUnclamped lets the curve overshoot 0.
		float currStartPositionY = movingGroupRect.anchoredPosition.y;
		float startTime = Time.time;
		while (Time.time - startTime <= openCurveLength)
		{
			float evaluatedCurve = openCurve.Evaluate(Time.time - startTime);
			float lerpedValue = Mathf.LerpUnclamped(currStartPositionY, 0f, evaluatedCurve);
            movingGroupRect.anchoredPosition = new Vector2(movingGroupRect.anchoredPosition.x, lerpedValue);
            yield return null;
		}
		// Snaps to exactly 0, because the last frame can land short of the curve's end.
		movingGroupRect.anchoredPosition = new Vector2(movingGroupRect.anchoredPosition.x, 0f);
		coinsCanvas.sortingOrder = 2;
	}

	private void OpenDailyQuests()
	{
		if (openCoroutine != null)
			StopCoroutine(openCoroutine);
		FadeScreen();
		openCoroutine = StartCoroutine(OpenCoroutine());
	}

	private IEnumerator CloseCoroutine()
	{
		coinsCanvas.sortingOrder = 0;
		float currStartPositionY = movingGroupRect.anchoredPosition.y;
		float startTime = Time.time;
		while (Time.time - startTime <= closeCurveLength)
		{
			float evaluatedCurve = closeCurve.Evaluate(Time.time - startTime);
			float lerpedValue = Mathf.LerpUnclamped(currStartPositionY, startPositionY, evaluatedCurve);
            movingGroupRect.anchoredPosition = new Vector2(movingGroupRect.anchoredPosition.x, lerpedValue);
            yield return null;
		}
		movingGroupRect.anchoredPosition = new Vector2(movingGroupRect.anchoredPosition.x, startPositionY);
		// Deactivating means the next activation calls OnEnable again, which reopens the panel.
		thisGameObject.SetActive(false);
		dailyQuestButtonGo.SetActive(true);
	}

	public void CloseDailyQuests()
	{
		// Both slides are stopped so that no two coroutines write anchoredPosition in the same
		// frame.
		if (closeCoroutine != null)
			StopCoroutine(closeCoroutine);
		if (openCoroutine != null)
			StopCoroutine(openCoroutine);
		FadeScreen(false);
		SoundManager.Play("dailyQuestsClose");
		closeCoroutine = StartCoroutine(CloseCoroutine());
	}

	public void ButtonCloseDailyQuests()
	{
		SoundManager.Play("guiTap");
		CloseDailyQuests();
	}

	public void OnBeginDrag(BaseEventData eventData)
	{
		startSwipeTime = Time.time;
	}

	public void OnDrag(BaseEventData eventData)
	{
		var pointerData = (PointerEventData)eventData;
		var delta = pointerData.delta * ratioScreenY;
		// Clamping at 0 keeps the panel from being dragged past its open position, with no limit
		// the other way.
		movingGroupRect.anchoredPosition = new Vector2(movingGroupRect.anchoredPosition.x, Mathf.Clamp(movingGroupRect.anchoredPosition.y + delta.y, 0f, float.MaxValue));
	}

	public void OnEndDrag(BaseEventData eventData)
	{
		var pointerData = (PointerEventData)eventData;
		var finishSwipeTime = Time.time;
		// A swipe shorter than swipeCloseTime closes the panel wherever it ends; with 0.2, a 0.1 s
		// swipe closes.
		if (finishSwipeTime - startSwipeTime < swipeCloseTime)
		{
			CloseDailyQuests();
			return;
		}
		// With startPositionY 1000 and closeFactor 0.3 the threshold is 300, so a release at 250
		// reopens and one at 400 closes.
		if (movingGroupRect.anchoredPosition.y < startPositionY * closeFactor)
			OpenDailyQuests();
		else
			CloseDailyQuests();
	}

	public void OnPointerClick(BaseEventData eventData)
	{
		var pointerData = (PointerEventData)eventData;
		// A click that ends a drag is ignored, because OnEndDrag already chose the outcome.
		if (pointerData.dragging)
			return;
		CloseDailyQuests();
	}

	private void FadeScreen(bool value = true)
	{
		if (fadeScreenCoroutine != null)
			StopCoroutine(fadeScreenCoroutine);
		fadeScreenCoroutine = StartCoroutine(Fade(value));
	}

	private IEnumerator Fade(bool value)
	{
		// Fading from the current alpha lets a reversed fade continue smoothly instead of jumping.
		var startAlpha = fadeImage.color.a;
		var endAlpha = value == false ? 0f : fadeStrength;
		var startTime = Time.time;
		while (Time.time - startTime <= fadeTime)
		{
			var lerpAlpha = Mathf.Lerp(startAlpha, endAlpha, (Time.time - startTime) / fadeTime);
			fadeImage.color = new Color(0f, 0f, 0f, lerpAlpha);
			yield return null;
		}
		fadeImage.color = new Color(0f, 0f, 0f, value == false ? 0f : fadeStrength);
		// Clearing the handle marks that no fade is running.
		fadeScreenCoroutine = null;
	}
}
