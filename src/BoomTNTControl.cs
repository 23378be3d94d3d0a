/*
 * Sets off the level explosion from a TNT object in two ways: by trigger contact with any collider
 * not tagged TurnTrigger, or when the object leaves the band of z between -1.5 and 1.5.
 */
using System.Collections;
using UnityEngine;

public class BoomTNTControl : MonoBehaviour
{
	private Transform thisTransform;

	private BoomGeneration boomGeneration;

	private Coroutine checkPositionCoroutine;

	private WaitForSeconds wait1s;

	private const float explosionOffset = 1.5f;

	private void Awake()
	{
		UnityEngine.Debug.LogError("TNTNTNTNTNTNTNTNTNTNT");
		boomGeneration = ServiceProvider.BoomGeneration;
		thisTransform = base.transform;
		wait1s = new WaitForSeconds(1f);
	}

	private void OnTriggerEnter(Collider other)
	{
		UnityEngine.Debug.LogError("tnt");
		if (!other.CompareTag("TurnTrigger"))
		{
			boomGeneration.Explosion();
		}
	}

	private void OnEnable()
	{
		checkPositionCoroutine = StartCoroutine(CheckPosition());
	}

	private void OnDisable()
	{
		if (checkPositionCoroutine != null)
		{
			StopCoroutine(checkPositionCoroutine);
		}
	}

	private IEnumerator CheckPosition()
	{
		// The loop runs inside StartCoroutine up to its first wait, so a TNT enabled outside the
		// band explodes during OnEnable. Otherwise z is checked once a second.
		while (thisTransform.position.z < explosionOffset && thisTransform.position.z > -explosionOffset)
		{
			yield return wait1s;
		}
		boomGeneration.Explosion();
	}

	private void Start()
	{
		UnityEngine.Debug.LogError("炸药" + thisTransform);
	}
}
