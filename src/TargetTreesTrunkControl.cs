/*
 * Shakes the trunk on each knife-target event by offsetting its rest Euler angles with the curve's
 * value every frame until the curve's last key time passes, then snaps it back to rest. A running
 * shake is stopped, and its rest angles restored, before the next one starts.
 */
using System.Collections;
using UnityEngine;

public class TargetTreesTrunkControl : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve curve;

    private Transform thisTransform;
    private float curveLenght;
    private Coroutine vibrateCoroutine;
    private Vector3 startAngles;

    private void Awake()
    {
        thisTransform = transform;
        // One shake lasts until the time of the curve's last key, so the curve needs at least one
        // key.
        curveLenght = curve.keys[curve.length - 1].time;
    }

    private void OnEnable()
    {
        EventManager.onKnifeTarget += KnifeTarget;
    }

    private void OnDisable()
    {
        EventManager.onKnifeTarget -= KnifeTarget;
    }

    private void KnifeTarget(ref int points)
    {
        VibrateTrunk();
    }

    private void VibrateTrunk()
    {
        // A new hit cancels a running shake and starts from the trunk's rest angles.
        if (vibrateCoroutine != null)
        {
            StopCoroutine(vibrateCoroutine);
            thisTransform.eulerAngles = startAngles;
        }
        // StartCoroutine runs Vibrate up to its first yield at once, so the angles must already be
        // restored here for it to record the true rest pose.
        vibrateCoroutine = StartCoroutine(Vibrate());
    }

    private IEnumerator Vibrate()
    {
        startAngles = thisTransform.eulerAngles;
        float starTime = Time.time;

        // Each hit picks a random tilt direction on X and a random turn direction on Y.
        int randomSideX = UnityEngine.Random.Range(0, 2) != 0 ? -1 : 1;
        int randomSideY = UnityEngine.Random.Range(0, 2) != 0 ? -1 : 1;

        float currentCurveVal;

        while (Time.time - starTime <= curveLenght)
        {
            currentCurveVal = curve.Evaluate(Time.time - starTime);

            // Z always tilts by the positive curve value, and only X and Y take the random signs:
            // a value of 3 with signs -1 and 1 gives (x-3, y+3, z+3).
            thisTransform.eulerAngles = new Vector3(startAngles.x + currentCurveVal * randomSideX, startAngles.y + currentCurveVal * randomSideY, startAngles.z + currentCurveVal);

            yield return null;
        }

        thisTransform.eulerAngles = startAngles;
        vibrateCoroutine = null;
    }
}
