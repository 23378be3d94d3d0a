/*
 * Passes this object's collider from the first contact of each collision to the receiver.
 */
using UnityEngine;

public class OnCollisionReciever : MonoBehaviour
{
	[SerializeField] private DroneControl reciever;
	private void OnCollisionEnter(Collision collision)
	{
		reciever.SetCollision(collision.contacts[0].thisCollider);
	}
}
