/*
 * Holds the size values width, heightUp and heightDown. When resetAdd is set, ResetAdd calls
 * ResetAdd on a BasePlatformAdd found on this object, or else on one in its children.
 */
using UnityEngine;

public class StuffControl : MonoBehaviour
{
	[SerializeField]
	private bool resetAdd;

	public float width;
	public float heightUp;
	public float heightDown;

	public void ResetAdd()
	{
		if (resetAdd)
		{
			BasePlatformAdd add = GetComponent<BasePlatformAdd>();

			if (add != null)
				add.ResetAdd();
			else
			{
				add = GetComponentInChildren<BasePlatformAdd>();

				if (add != null)
					add.ResetAdd();
			}
		}
	}
}
