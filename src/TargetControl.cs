/*
 * Moves a target vertically to a new random height each time a knife spawns, but only during
 * gameplay. A knife hitting the target stops the movement and plays "action". When
 * CurrentNumberStat is below 30 it runs one eased move; from 30 up it runs an endless oscillation
 * whose speed comes from one of four bands. Move and Action each stop every running coroutine
 * first, so only one movement runs at a time.
 */
using UnityEngine;
using System.Collections;

public class TargetControl : MonoBehaviour
{
	[SerializeField]
	private AnimationCurve curve;

	[SerializeField]
	private AnimationCurve curveLooped;

	[SerializeField]
	private float height;

	[SerializeField]
	private float minOffset;

	[SerializeField]
	private float speedAttempt2;

	[SerializeField]
	private float speedAttempt3;

	[SerializeField]
	private float speedAttempt4;

	[SerializeField]
	private float speedAttempt5;

	private Transform thisTransform;
	private Animator anim;
	private GameManager gameManager;
	private float startY;
	private float curveLenght;
	private float curveLoopedLenght;

	private int targetCount;
	private int? soundLink;

	void Awake()
	{
		thisTransform = transform;

		anim = GetComponent<Animator>();

		startY = thisTransform.localPosition.y;

		gameManager = ServiceProvider.GameManager;

		// Each curve's duration is the time of its last key, so each curve needs at least one key.
		curveLenght = curve.keys[curve.length - 1].time;

		curveLoopedLenght = curveLooped.keys[curveLooped.length - 1].time;
	}

	void OnEnable()
	{
		EventManager.onKnifeSpawned += Move;

		EventManager.onKnifeTarget += Action;
	}

	void OnDisable()
	{
		SoundManager.Stop(soundLink);

		EventManager.onKnifeSpawned -= Move;

		EventManager.onKnifeTarget -= Action;
	}

	void Move(Vector3 pos)
	{
		// Coroutines are stopped before the gameplay check, so outside gameplay the target freezes
		// where it is.
		StopAllCoroutines();

		SoundManager.Stop(soundLink);

		if (gameManager.GetGuiState() != GuiState.GamePlay)
			return;

		float targetY;
		float currPosY = thisTransform.localPosition.y;

		// Rerolls until the new height is at least minOffset from the current one; if
		// startY..height is narrower than that band, this never ends.
		do
		{
			targetY = Random.Range(startY, height);
		}
		while (currPosY - minOffset < targetY && currPosY + minOffset > targetY);

		// The value picks a band: 20 gives the one-shot move, and 75 oscillates at speedAttempt3.
		if (gameManager.CurrentNumberStat < 30)
		{
			StartCoroutine(MovePos(targetY));
		}
		else if (gameManager.CurrentNumberStat >= 30 && gameManager.CurrentNumberStat < 50)
		{
			StartCoroutine(LoopMovePos(targetY, speedAttempt2));
		}
		else if (gameManager.CurrentNumberStat >= 50 && gameManager.CurrentNumberStat < 100)
		{
			StartCoroutine(LoopMovePos(targetY, speedAttempt3));
		}
		else if (gameManager.CurrentNumberStat >= 100 && gameManager.CurrentNumberStat < 150)
		{
			StartCoroutine(LoopMovePos(targetY, speedAttempt4));
		}
		else if (gameManager.CurrentNumberStat >= 150)
		{
			StartCoroutine(LoopMovePos(targetY, speedAttempt5));
		}
	}

	IEnumerator MovePos(float targetY)
	{
		float currPosY = thisTransform.localPosition.y;

		SoundManager.Play("target");

		float startTime = Time.time;
		float value;
		while (Time.time - startTime <= curveLenght)
		{
			// LerpUnclamped lets curve values above 1 or below 0 overshoot past the target or the
			// start.
			value = Mathf.LerpUnclamped(currPosY, targetY, curve.Evaluate(Time.time - startTime));

			thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, value, thisTransform.localPosition.z);

			yield return null;
		}
	}

	IEnumerator LoopMovePos(float targetY, float speed)
	{
		float currPosY = thisTransform.localPosition.y;
		float startTime = Time.time;

		// The multiplier is the smaller height divided by the larger one, so heights 2 and 4 give
		// 0.5 and halve the effective speed. It is 1 or less only when both heights are positive.
		float multiplier = currPosY > targetY ? targetY / currPosY : currPosY / targetY;

		float value;
		while (true)
		{
			// Lerp clamps the curve value to between 0 and 1. Evaluating past the last key repeats
			// the curve according to its wrap mode.
			value = Mathf.Lerp(currPosY, targetY, curveLooped.Evaluate((Time.time - startTime) * speed * multiplier));

			// The sound plays on every frame whose value lies within 0.001 of either end of the
			// swing.
			if(Approximately(value, targetY) || Approximately(value, currPosY))
			{
				SoundManager.Play("target");
			}

			thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, value, thisTransform.localPosition.z);

			yield return null;
		}
	}

	void SetRandomPos()
	{
		thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, Random.Range(startY, height), thisTransform.localPosition.z);
	}

	void Action(ref int points)
	{
		SoundManager.Stop(soundLink);

		StopAllCoroutines();

		anim.SetTrigger("action");
	}

	bool Approximately(float a, float b)
	{
		// The check is a strict band of ±0.001, so a = 1.0005 against b = 1 counts as equal.
		return a > b - 0.001f && a < b + 0.001f;
	}
}
