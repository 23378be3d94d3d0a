/*
 * A collectible coin that, once touched by a blade or handle collider, flies to a target transform
 * while briefly scaling up, then credits money and hands itself back to the pool owner that
 * matches its coinsType. Awake looks up only the one owner its type needs, and MoveToTarget calls
 * RemoveCoin on that same owner at the end. The taken flag blocks repeat pickups while both
 * coroutines run. OnEnable clears that flag and restores the scale so a pooled coin can be reused,
 * and OnDisable hides the pickup particles.
 */
using System.Collections;
using Scripts.Utilities;
using UnityEngine;

public class CoinControl : MonoBehaviour
{
	[SerializeField] private CoinsType coinsType;
	[SerializeField] private AnimationCurve moveCurve, scaleCurve;
	[SerializeField] private Transform targetMoveTransform;
	[SerializeField] private int cost;
	[SerializeField] private float scaleFactor;

	private GameObject particlesGameObject;

	private GameManager gm;
	private Generator generator;
	private DroneControl droneControl;
	private RaceGeneration raceGenerator;

	private Transform thisTransform;

	/// <summary>
	/// Length of each curve, taken as the time of its last key; each coroutine runs until the
	/// elapsed time passes its value.
	/// </summary>
	private float moveCurveLenght, scaleCurveLenght;
	private bool taken;

	private void Awake() {
		gm = ServiceProvider.GameManager;
		if (coinsType == CoinsType.Endless) {
			generator = ServiceProvider.Generator;
		} else if (coinsType == CoinsType.Trees) {
			droneControl = ServiceProvider.DroneControl;
		} else if (coinsType == CoinsType.Race) {
			raceGenerator = ServiceProvider.RaceGeneration;
		}

		thisTransform = transform;

		// Expects the pickup particles as the second child; GetChild(1) throws if the coin has
		// fewer than two children.
		particlesGameObject = thisTransform.GetChild(1).gameObject;

		// A curve with no keys would index -1 here and throw.
		moveCurveLenght = moveCurve.keys[moveCurve.length - 1].time;
		scaleCurveLenght = scaleCurve.keys[scaleCurve.length - 1].time;

		GetComponentInChildren<Renderer>().sortingOrder = 1;
	}

	private void OnEnable() {
		taken = false;

		// FastScale scales up from this unit scale, so every pickup grows from the same size.
		thisTransform.localScale = Vector3.one;
	}

	private void OnDisable() {
		particlesGameObject.SetActive(false);
	}

	private void OnTriggerEnter(Collider other) {
		if (taken) {
			return;
		}

		if (other.CompareTag("Blade") || other.CompareTag("NonHitBlade") || other.CompareTag("Handle")) {
			taken = true;
			particlesGameObject.SetActive(true);

			SoundManager.Play("coinUp");

			// Both coroutines start in the same frame, but only MoveToTarget pays out and releases
			// the coin.
			StartCoroutine(FastScale());
			StartCoroutine(MoveToTarget());

			CheckQuests();
		}
	}

	private IEnumerator MoveToTarget() {
		var startTime = Time.time;
		var start = thisTransform.position;

		while (Time.time - startTime <= moveCurveLenght) {
			// The target position is read again each frame, so the coin follows a moving target;
			// Vector3.Lerp clamps the curve value to 0..1.
			thisTransform.position = Vector3.Lerp(start, targetMoveTransform.position, moveCurve.Evaluate(Time.time - startTime));
			yield return null;
		}

		// The payout is cost times both multipliers, so cost 5 with multipliers 2 and 1 credits
		// 10. It happens only after the flight ends, so a coin disabled mid-flight pays nothing.
		gm.SetMoney(cost * gm.GetKnifeCoinsMultiplier() * gm.GetProfessionalClubCoinsMultiplier());

		if (coinsType == CoinsType.Endless) {
			generator.RemoveCoin(ref thisTransform);
		} else if (coinsType == CoinsType.Trees) {
			droneControl.RemoveCoin(ref thisTransform);
		} else if (coinsType == CoinsType.Race) {
			raceGenerator.RemoveCoin(ref thisTransform);
		}
	}

	private IEnumerator FastScale() {
		var startTime = Time.time;
		var start = thisTransform.localScale;
		// The end scale is relative to the scale at pickup, which is normally Vector3.one after
		// OnEnable.
		var end = start * scaleFactor;

		while (Time.time - startTime <= scaleCurveLenght) {
			thisTransform.localScale = Vector3.Lerp(start, end, scaleCurve.Evaluate(Time.time - startTime));
			yield return null;
		}
	}

	private void CheckQuests() {
		switch (coinsType) {
			case CoinsType.Endless:
				DailyQuestsControl.Instance.ArcadeCoins();
				break;
			case CoinsType.Trees:
				DailyQuestsControl.Instance.ClimbCoins();
				break;
			case CoinsType.Race:
				DailyQuestsControl.Instance.RaceCoins();
				break;
		}
	}
}
