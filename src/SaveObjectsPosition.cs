/*
 * Records each child's local position in Awake. On disable it moves each child back to that
 * position and reactivates it. The serialized pool is overwritten, and the child count must not
 * change after Awake.
 */
using UnityEngine;

public class SaveObjectsPosition: MonoBehaviour
{
	[SerializeField]
	private Vector3[] pool;

	private Transform thisTransform;

	private void Awake()
	{
		thisTransform = transform;

		pool = new Vector3[thisTransform.childCount];

		for (int i = 0; i < pool.Length; i++)
			pool[i] = thisTransform.GetChild(i).localPosition;
	}

	private void OnDisable()
	{
		for (int i = 0; i < pool.Length; i++)
		{
			Transform child = thisTransform.GetChild(i);
			child.localPosition = pool[i];
			child.gameObject.SetActive(true);
		}
	}
}
