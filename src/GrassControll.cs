/*
 * Shakes the object along x and y following a curve when a collider enters its trigger, except
 * ones tagged TurnTrigger or GameOverTrigger. After one shake it ignores triggers until the
 * restart event fires or it is enabled again.
 */
using System.Collections;
using UnityEngine;

public class GrassControll : MonoBehaviour 
{
	#region Variables
	
	[SerializeField]
	private AnimationCurve curve;
	

	#endregion

	#region Data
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
		curveLenght = curve.keys[curve.length-1].time;
		Restart();
	}

    private void OnEnable()
    {
        EventManager.onRestart += Restart;
        Restart();
    }

    private void OnDisable()
    {
        EventManager.onRestart -= Restart; 

        // A shake the disable cuts short puts the grass back.
        if (vibrateCoroutine != null)
        {
            thisTransform.position = startPos;
            vibrateCoroutine = null;
        }
    }

    private void Restart()
	{
		canVibrate = true;
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if(!canVibrate || other.CompareTag("TurnTrigger") || other.CompareTag("GameOverTrigger"))
			return;

		// Vibrate clears canVibrate before its first yield, and that part runs right away, so a
		// second trigger in the same frame is refused.
		vibrateCoroutine = StartCoroutine(Vibrate());
	}

	#endregion

	#region CoroutinesPrivates

	private IEnumerator Vibrate()
	{
		SoundManager.Play("leafsFall");
		startPos = thisTransform.position;
		canVibrate = false;
		var timer = Time.time;
		// Each axis gets a random sign, so a curve value of 0.2 with signs +1 and -1 puts the
		// grass at (x + 0.2, y - 0.2).
		var signX = Random.Range(0, 2) == 0 ? 1 : -1;
		var signY = Random.Range(0, 2) == 0 ? 1 : -1;

		while (Time.time - timer <= curveLenght)
		{
			var ratio = curve.Evaluate(Time.time - timer);
			thisTransform.position = new Vector3(startPos.x + ratio * signX, startPos.y + ratio * signY, startPos.z);
			yield return null;
		}

		// Ends exactly on the resting position, whatever the curve's last value.
		thisTransform.position = startPos;
		vibrateCoroutine = null;
	}

    #endregion
}
