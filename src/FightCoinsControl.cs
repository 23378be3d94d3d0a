/*
 * A reusable pickup coin that reacts once per enable when a collider tagged Blade, NonHitBlade or
 * Handle enters its trigger. It shows its child particles and plays a sound, then takes one of two
 * paths. For a collider on layer 11 it flies to the target while growing, then credits money. For
 * any other layer it only shrinks to nothing. Both paths end by deactivating the object, and
 * OnEnable resets the taken flag and the scale for the next use.
 */
using Scripts.Utilities;
using System.Collections;
using UnityEngine;

public class FightCoinsControl : MonoBehaviour 
{
	#region Variables
	
	[SerializeField]
	private AnimationCurve moveCurve;
	[SerializeField]
	private AnimationCurve scaleCurve;
	[SerializeField]
	private AnimationCurve mpScaleCurve;
	[SerializeField]
	private Transform targetMoveTransform;
	[SerializeField]
	private int cost;
	[SerializeField]
	private float scaleFactor;
	
	#endregion


	#region Data

	private GameObject particlesGameObject;

	private GameManager gm;
    private Transform thisTransform;
    private float moveCurveLenght;
    private float scaleCurveLenght;
    private float mpScaleCurveLenght;
	private bool taken;

    #endregion


    #region MonoBehaviourPrivate

    private void Awake()
    {
        gm = ServiceProvider.GameManager;
        thisTransform = transform;
        // Child index 1 must exist; it holds the pickup particles, which OnDisable hides again.
        particlesGameObject = thisTransform.GetChild(1).gameObject;
        // Each curve's length is the time of its last key, so every curve needs at least one key,
        // and each coroutine runs until that many seconds have passed.
        moveCurveLenght = moveCurve.keys[moveCurve.length - 1].time;
        scaleCurveLenght = scaleCurve.keys[scaleCurve.length - 1].time;
        mpScaleCurveLenght = mpScaleCurve.keys[mpScaleCurve.length - 1].time;
        GetComponentInChildren<Renderer>().sortingOrder = 1;
    }

    private void OnEnable()
    {
        taken = false;
        thisTransform.localScale = Vector3.one;
    }

    private void OnDisable()
    {
        particlesGameObject.SetActive(false);
    }



    private void OnTriggerEnter(Collider other)
    {
        if (taken)
            return;

        if (other.CompareTag("Blade") || other.CompareTag("NonHitBlade") || other.CompareTag("Handle"))
        {
            // Set before any coroutine starts, so other colliders entering while the coin is
            // animating are ignored.
            taken = true;
            particlesGameObject.SetActive(true);
            SoundManager.Play("coinUp");
            var isOwnKnife = other.gameObject.layer == 11;
            if (isOwnKnife)
            {
                StartCoroutine(MoveToTarget());
                StartCoroutine(FastScale());
                Singleton<DailyQuestsControl>.Instance.FightCoins();
            }
            else
            {
                StartCoroutine(MpFastScale());
            }
        }
    }

    #endregion

    #region CoroutinesPrivates

    private IEnumerator MoveToTarget()
    {
        var timer = Time.time;
        var startPosition = thisTransform.position;
        while (Time.time - timer <= moveCurveLenght)
        {
            yield return null;
            thisTransform.position = Vector3.Lerp(startPosition, targetMoveTransform.position, moveCurve.Evaluate(Time.time - timer));
        }

        // Money is credited only after the flight ends; for example cost 10 with multipliers 2 and
        // 1 gives 10 * 2 * 1 = 20.
        gm.SetMoney(cost * gm.GetKnifeCoinsMultiplier() * gm.GetProfessionalClubCoinsMultiplier());
        // Deactivating also stops FastScale if it is still running, and OnDisable hides the
        // particles.
        thisTransform.gameObject.SetActive(false);
    }

    private IEnumerator FastScale()
    {
        var timer = Time.time;
        var scale = thisTransform.localScale;
        // The start scale is the one OnEnable reset to one, so a scaleFactor of 1.5 grows the coin
        // towards (1.5, 1.5, 1.5).
        var scaleToValue = scale * scaleFactor;
        while (Time.time - timer <= scaleCurveLenght)
        {
            yield return null;
            thisTransform.localScale = Vector3.Lerp(scale, scaleToValue, scaleCurve.Evaluate(Time.time - timer));
        }
    }

    private IEnumerator MpFastScale()
    {
        var timer = Time.time;
        var scale = thisTransform.localScale;
        var endValue = Vector3.zero;
        while (Time.time - timer <= mpScaleCurveLenght)
        {
            yield return null;
            // LerpUnclamped lets curve values above 1 or below 0 overshoot past zero scale or
            // beyond the start scale.
            thisTransform.localScale = Vector3.LerpUnclamped(scale, endValue, mpScaleCurve.Evaluate(Time.time - timer));
        }

        thisTransform.gameObject.SetActive(false);
    }

    #endregion
}
