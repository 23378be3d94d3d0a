/*
 * Runs a per-frame coroutine while enabled, and restores the lens sprite to fully transparent
 * white when disabled.
 */
using System.Collections;
using UnityEngine;

public class MediationFlare : MonoBehaviour
{
	[SerializeField] private Transform camTr;

	[SerializeField] private SpriteRenderer lens;

	private Coroutine lightCoroutine;

	private void OnEnable()
	{
		// Stopping the previous handle first keeps only one coroutine tracked across re-enables.
		if (lightCoroutine != null)
		{
			StopCoroutine(lightCoroutine);
		}

		lightCoroutine = StartCoroutine(LightCoroutine());
	}

	private void OnDisable()
	{
		if (lightCoroutine != null)
		{
			StopCoroutine(lightCoroutine);
		}
		
		ResetLight();
	}

	private void ResetLight()
	{
		// Reset to fully transparent white; lens is set in the inspector.
		lens.color = new Color32(255, 255, 255, 0);
	}

	private IEnumerator LightCoroutine()
	{
		while (true)
		{
			yield return null;
		}
	}
}
