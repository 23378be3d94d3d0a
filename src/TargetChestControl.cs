/*
 * Runs a chest hung by two hinge joints that falls on target attempt 8, bursts on hitting a
 * "GameOverTrigger" collider and awards a prize. OnKnifeTarget destroys the joints and marks the
 * chest broken. OnCollisionEnter hides the chest, scatters its child parts with an explosion force
 * and raises GetPrize with chestCost times the club multiplier. PartsExit disables the part
 * colliders after 2 s and resets the parts a second later. OnRestart rebuilds both joints and the
 * chest's state, and does so only when broken is set.
 */
using UnityEngine;
using System.Collections;

public class TargetChestControl : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem particles;

	[SerializeField]
	private Rigidbody leftRig;

	[SerializeField]
	private Rigidbody rightRig;

	[SerializeField]
	private GameObject parts;

	[SerializeField]
	private int chestCost;

	[SerializeField]
	private GameObject chestParticlesGo;

	private Transform thisTransform;
	private Rigidbody thisRig;
	private Animator anim;
	private GameManager gameManager;
	private Vector3 connectedAnchor;
	private Renderer render;
	private Collider collider;
	private Vector3 startPos;
	private Vector3 spawnPos;
	private Quaternion startRot;
	private Vector3[] partPositions;
	private WaitForSeconds wait1s = new WaitForSeconds(1f);
	private WaitForSeconds wait2s = new WaitForSeconds(2f);

	private bool broken;
	private bool open;

	void Awake()
	{
		gameManager = ServiceProvider.GameManager;

		thisTransform = transform;
		thisRig = GetComponent<Rigidbody>();
		anim = GetComponent<Animator>();
		render = GetComponent<Renderer>();
		collider = GetComponent<Collider>();

		// spawnPos is the start position moved one unit along local z; a start of (0, 2, 5) gives
		// (0, 2, 6).
		spawnPos = new Vector3(thisTransform.localPosition.x, thisTransform.localPosition.y, thisTransform.localPosition.z + 1f);

		startPos = thisTransform.localPosition;
		startRot = thisTransform.localRotation;

		// Only the first HingeJoint's connectedAnchor is read, and it is reused for both rebuilt
		// joints.
		connectedAnchor = GetComponent<HingeJoint>().connectedAnchor;

		partPositions = new Vector3[parts.transform.childCount];

		for (int i = 0; i < partPositions.Length; i++)
			partPositions[i] = parts.transform.GetChild(i).localPosition;
	}

	void OnEnable()
	{
		EventManager.onKnifeTarget += OnKnifeTarget;
		EventManager.onRestart += OnRestart;

		// Running OnRestart on enable rebuilds a chest that was still broken when it was disabled.
		OnRestart();
	}

	void OnDisable()
	{
		EventManager.onKnifeTarget -= OnKnifeTarget;
		EventManager.onRestart -= OnRestart;

		ResetParts();
	}

	void OnRestart()
	{
		if (!broken)
			return;

		anim.SetTrigger("reset");

		thisTransform.localRotation = startRot;

		// The joints are added while the chest sits at startPos, and the chest is then moved to
		// spawnPos.
		thisTransform.localPosition = startPos;

		HingeJoint joint = gameObject.AddComponent<HingeJoint>();

		joint.connectedBody = leftRig;

		joint.connectedAnchor = connectedAnchor;

		HingeJoint jointR = gameObject.AddComponent<HingeJoint>();

		jointR.connectedBody = rightRig;

		jointR.connectedAnchor = connectedAnchor;

		thisTransform.localPosition = spawnPos;

		thisRig.isKinematic = false;

		collider.enabled = true;

		render.enabled = true;

		broken = false;

		open = false;

		chestParticlesGo.SetActive(true);
	}

	void OnKnifeTarget(ref int points)
	{
		// A broken chest is rebuilt on any knife hit, before the attempt number is checked.
		if (broken)
			OnRestart();

		int attempt = gameManager.TargetAttempt;

		// Only attempt 8 drops the chest; any other value returns after the possible rebuild.
		if (attempt != 8)
			return;

		var joints = GetComponents<HingeJoint>();

		foreach (var joint in joints)
			Destroy(joint);

		SoundManager.Play("targetChestFall");

		broken = true;

		anim.SetTrigger("idle");
	}

	void OnCollisionEnter(Collision collision)
	{
		// Hits from other objects, and any hit after the chest has opened, only play the knife-hit
		// sound.
		if (collision.collider.CompareTag("GameOverTrigger") && !open)
		{
			anim.SetTrigger("open");

			open = true;

			particles.Emit(20);

			thisRig.isKinematic = true;

			collider.enabled = false;

			render.enabled = false;

			float averagePosX = 0f;

			foreach (var point in collision.contacts)
				averagePosX += point.point.x;

			// Averaging the contact x values places the parts where the chest landed; contacts at
			// x = 1 and x = 3 put the parts at x = 2.
			averagePosX /= collision.contacts.Length;

			parts.transform.position = new Vector3(averagePosX, parts.transform.position.y, parts.transform.position.z);

			parts.SetActive(true);

			chestParticlesGo.SetActive(false);

			Rigidbody[] rigs = parts.GetComponentsInChildren<Rigidbody>();

			for (int i = 0; i < rigs.Length; i++)
			{
				// Each part's rigidbody is pushed with force 10000 from the parts' centre, within
				// radius 10, with no upward modifier.
				rigs[i].AddExplosionForce(10000, parts.transform.position, 10, 0.0f);
			}

			StartCoroutine(PartsExit());

			// A chestCost of 50 with a multiplier of 2 gives 100 points. The value is passed by
			// ref to GetPrize.
			int points = chestCost * gameManager.GetProfessionalClubCoinsMultiplier();

			EventManager.GetPrize(ref points);
		}
		else
		{
			SoundManager.Play("chestKnifeAttack");
		}
	}

	IEnumerator PartsExit()
	{
		yield return wait2s;

		foreach (Transform child in parts.transform)
		{
			Collider col = child.GetComponent<Collider>();

			// For the last second before the reset, the parts keep moving but no longer collide.
			col.enabled = false;
		}

		yield return wait1s;

		ResetParts();
	}

	private void ResetParts()
	{
		// This also runs from OnDisable, so disabling mid-burst puts the parts back. Each child
		// must have a Collider.
		parts.SetActive(false);

		for (int i = 0; i < partPositions.Length; i++)
		{
			Transform t = parts.transform.GetChild(i);

			t.localPosition = partPositions[i];
			t.localRotation = Quaternion.identity;

			t.GetComponent<Collider>().enabled = true;
		}
	}
}
