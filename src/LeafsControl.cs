/*
 * Shakes the leaves along all three axes on a curve. A collider entering the trigger starts a
 * shake with a sound, once until the leaves are re-armed. A knife hitting the target starts a
 * silent shake whatever the armed state. A knife swipe event or re-enabling re-arms trigger
 * shakes, and real collisions emit leaf particles at the first contact point.
 */
using System.Collections;
using UnityEngine;

public class LeafsControl : MonoBehaviour 
{
	#region Variables
	
	[SerializeField]
	private AnimationCurve curve;
	

	#endregion

	#region Data
	
	/// <summary>
	/// The particles manager.
	/// </summary>
	private ParticlesManager particlesManager;

	private Transform thisTransform;
	private bool canVibrate;
	private float curveLenght;
	private Coroutine vibrateCoroutine;
	private Vector3 startPos;

	#endregion

	#region MonoBehaviourPrivate
	
	private void Awake()
	{
		thisTransform = transform;
		particlesManager = ServiceProvider.ParticlesManager;
		curveLenght = curve.keys[curve.length-1].time;
		Restart();
	}

    private void OnEnable()
    {
        EventManager.onKnifeSwiped += Restart;
        EventManager.onKnifeTarget += KnifeTarget;
        Restart();
    }

    private void OnDisable()
    {
        EventManager.onKnifeSwiped -= Restart;
        EventManager.onKnifeTarget -= KnifeTarget;

        // A shake the disable cuts short puts the leaves back.
        if (vibrateCoroutine != null)
        {
            thisTransform.position = startPos;
            vibrateCoroutine = null;
        }
	}

    /// <summary>
    /// Matches the swipe event's signature; the value is ignored.
    /// </summary>
    private void Restart(ref float value)
    {
        Restart();
    }

    private void Restart()
	{
		canVibrate = true;
	}

	private void KnifeTarget(ref int points)
	{
		// Runs even when canVibrate is false, and Vibrate then clears canVibrate as well.
		VibrateLeafs(false);
	}

	private void OnCollisionEnter(Collision collision)
	{
		// Only the first contact is used, copied to a local so it can be passed by ref.
		var point = collision.contacts[0].point;

		particlesManager.EmitTargetLeafs(ref point);
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if(!canVibrate || other.CompareTag("TurnTrigger") || other.CompareTag("GameOverTrigger"))
			return;

		VibrateLeafs();
	}

	private void VibrateLeafs(bool sound = true)
	{
		// A new shake cancels a running one and starts from the leaves' place, not a shaken one.
		if (vibrateCoroutine != null)
		{
			StopCoroutine(vibrateCoroutine);
			thisTransform.position = startPos;
		}
		vibrateCoroutine = StartCoroutine(Vibrate(sound));
	}
	
	#endregion
	
	#region CoroutinesPrivates
	
	private IEnumerator Vibrate(bool sound)
	{
		if (sound)
		{
			SoundManager.Play("leafsFall");
		}

		// Because VibrateLeafs restores the position before restarting, this captures the resting
		// place, not a shaken one.
		startPos = thisTransform.position;
		canVibrate = false;
		var timer = Time.time;
		var signZ = Random.Range(0, 2) == 0 ? 1 : -1;
		var signX = Random.Range(0, 2) == 0 ? 1 : -1;
		var signY = Random.Range(0, 2) == 0 ? 1 : -1;
		while (Time.time - timer <= curveLenght)
		{
			var ratio = curve.Evaluate(Time.time - timer);
			thisTransform.position = new Vector3(startPos.x + ratio * signX, startPos.y + ratio * signY, startPos.z + ratio * signZ);
			yield return null;
		}

		// Ends exactly on the resting position, whatever the curve's last value.
		thisTransform.position = startPos;
		vibrateCoroutine = null;
	}
	
	#endregion
}
