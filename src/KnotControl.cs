/*
 * Lets the knot's rigidbody fall under physics when a knife thrust lands near it, and on disable
 * makes it kinematic again and restores its start pose.
 */
using UnityEngine;

public class KnotControl : MonoBehaviour 
{
	#region Variables
	
	[SerializeField]
	private Transform knot;
	

	#endregion

	#region Data

	private Rigidbody knotRig;
	private Vector3 knotPos;
	/// <summary>
	/// Hit distance.
	/// </summary>
	private const float offset = 10;

	#endregion

	#region MonoBehaviourPrivate
	
	private void Awake()
	{
		knotRig = knot.GetComponent<Rigidbody>();
		knotPos = knot.localPosition;
	}

    private void OnEnable()
    {
        EventManager.onKnifeThrusted += Action;
    }

    private void OnDisable()
	{
        EventManager.onKnifeThrusted -= Action;
        knotRig.isKinematic = true;
		knot.localPosition = knotPos;
		knot.localRotation = Quaternion.identity;
	}
	
	private void Action(Vector3 pos, bool newTrust)
	{
		// A square test, not a circle: both x and y must be strictly within 10 units, so a thrust
		// exactly 10 away does nothing.
		if(knot.position.y - offset < pos.y && knot.position.y + offset > pos.y && knot.position.x - pos.x < offset && knot.position.x - pos.x > -offset)
		{
			knotRig.isKinematic = false;
		}
	}

    #endregion
}
