using System.Collections;
using UnityEngine;

public class MediationFlare : MonoBehaviour
{
	[SerializeField] private Transform camTr;

	private SpriteRenderer lens;

	private Coroutine lightCoroutine;

	private void OnEnable()
	{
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
		// Reset to fully transparent white. lens is never assigned in this class.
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
