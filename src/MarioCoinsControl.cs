/*
 * Coin that, when touched, pops up 15 units, then flies to a target transform and pays out before
 * deactivating. Both phases reuse one curve and its length. The taken flag blocks repeat pickups
 * until the next enable, and the particle child is hidden again on disable.
 */
using System.Collections;
using UnityEngine;

public class MarioCoinsControl : MonoBehaviour
{
	[SerializeField] private AnimationCurve moveCurve;
	[SerializeField] private Transform targetMoveTransform;
	[SerializeField] private int cost;

	private GameObject particlesGameObject;
	
	private GameManager gm;
	private Transform thisTransform;
	private float moveCurveLenght;
	private bool taken;

	private void Awake()
	{
		gm = ServiceProvider.GameManager;
		
		thisTransform = transform;
		// The particle object must be the second child.
		particlesGameObject = thisTransform.GetChild(1).gameObject;

		moveCurveLenght = moveCurve.keys[moveCurve.length - 1].time;

		GetComponentInChildren<Renderer>().sortingOrder = 1;
	}

	private void OnEnable()
	{
		taken = false;
	}

	private void OnDisable()
	{
		particlesGameObject.SetActive(false);
	}

	private void OnTriggerEnter(Collider other)
	{
		if (taken) return;

		TakeCoin();
		StartCoroutine(Mario());
	}

	private void TakeCoin()
	{
		taken = true;
		particlesGameObject.SetActive(true);
		
		SoundManager.Play("coinUp");
	}

	private IEnumerator MoveToTarget()
	{
		var startTime = Time.time;
		var startPos = thisTransform.position;
		while (Time.time - startTime <= moveCurveLenght)
		{
			// The target's position is read each frame, so a moving target is followed.
			thisTransform.position = Vector3.Lerp(startPos, targetMoveTransform.position, moveCurve.Evaluate(Time.time - startTime));
			yield return null;
		}
		// The payout is cost times both multipliers; for example, 5 * 2 * 3 gives 30.
		gm.SetMoney(cost * gm.GetKnifeCoinsMultiplier() * gm.GetProfessionalClubCoinsMultiplier());
		thisTransform.gameObject.SetActive(false);
	}

	private IEnumerator Mario()
	{
		var startTime = Time.time;
		var startY = thisTransform.position.y;
		var endY = startY + 15f;
		while (Time.time - startTime <= moveCurveLenght)
		{
			var lerpY = Mathf.Lerp(startY, endY, moveCurve.Evaluate(Time.time - startTime));
			thisTransform.position = new Vector3(thisTransform.position.x, lerpY, thisTransform.position.z);
			yield return null;
		}
		
		yield return MoveToTarget();
	}
}
