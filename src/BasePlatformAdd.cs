/*
 * Base for platform add-ons, each restoring its own state in ResetAdd.
 */
using UnityEngine;

public abstract class BasePlatformAdd : MonoBehaviour
{
	public abstract void ResetAdd();
}
