/*
 * Serializable set of left and right thrust angle limits, each with min and max bounds plus
 * separate lose bounds, and the contact collider, all editable in the Unity inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class ThrustParametrs
{
	[SerializeField, Space(10f)]
	public float minLeftThrustAngle;
	[SerializeField]
	public float minLoseLeftThrustAngle;
	[SerializeField]
	public float maxLeftThrustAngle;
	[SerializeField]
	public float maxLoseLeftThrustAngle;
	[SerializeField, Space(10f)]
	public float minRightThrustAngle;
	[SerializeField]
	public float minLoseRightThrustAngle;
	[SerializeField]
	public float maxRightThrustAngle;
	[SerializeField]
	public float maxLoseRightThrustAngle;
	[SerializeField]
	public Collider contactCollider;
}
