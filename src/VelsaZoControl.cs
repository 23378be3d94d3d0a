/*
 * Spins a knife body on strong swipes and opens it on a thrust. Outside Target and Trees modes, a
 * swipe above threshold fires "close", marks the knife closed, plays a sound and restarts Rotate.
 * Rotate torques the Rigidbody about Z along curveTurbo, brakes angular velocity to zero along
 * curveStop, then eases the local Z angle to 0 along curveStop. Every thrust stops the spin, and a
 * closed knife outside those modes then plays particles and fires "open". Game over only stops the
 * spin; restart and a mode switch also fire "reset".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VelsaZoControl : MonoBehaviour, IKnivesActions
{
    [SerializeField] private AnimationCurve curveTurbo;
    [SerializeField] private AnimationCurve curveStop;
    /// <summary>
    /// Scales the curveTurbo value into the torque added each frame.
    /// </summary>
    [SerializeField] private float force;
    /// <summary>
    /// A swipe value must be strictly greater than this to close and spin the knife.
    /// </summary>
    [SerializeField] private float threshold;
    [SerializeField] private ParticleSystem particles;

    private GameManager gameManager;
    private Transform thisTransform;
    private Vector3 baseRotation;
    private Rigidbody rig;
    private Animator animator;
    private float curvTurboLength;
    private float curveStopLength;
    private Coroutine rotateCoroutine;
    /// <summary>
    /// Cleared only by a weak swipe; a thrust does not clear it, so later thrusts keep firing
    /// "open" until then.
    /// </summary>
    private bool isClosed;

    private void Awake()
    {
        rig = GetComponent<Rigidbody>();
        animator = GetComponent<Animator>();
        gameManager = ServiceProvider.GameManager;
        thisTransform = transform;

        // Both curves need at least one key.
        curvTurboLength = curveTurbo.keys[curveTurbo.length - 1].time;
        curveStopLength = curveStop.keys[curveStop.length - 1].time;
    }

    private void OnEnable()
    {
        EventManager.onKnifeSwiped += OnKnifeSwiped;
        EventManager.onGameOver += OnGameOver;
        EventManager.onSwitchMode += OnSwitchMode;
        EventManager.onRestart += OnRestart;
        EventManager.onKnifeThrusted += OnKnifeThrusted;
        EventManager.onKnifeTarget += OnKnifeTarget;
    }

    private void OnDisable()
    {
        StopRotate();

        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onSwitchMode -= OnSwitchMode;
        EventManager.onRestart -= OnRestart;
        EventManager.onKnifeThrusted -= OnKnifeThrusted;
        EventManager.onKnifeTarget -= OnKnifeTarget;
    }

    private void StopRotate()
    {
        // Stopping leaves the body where the spin left it; velocity and angle are not restored.
        if (rotateCoroutine != null) StopCoroutine(rotateCoroutine);
    }

    public void OnKnifeSwiped(ref float value)
    {
        if (gameManager.GetGeneratorMode() == GameMode.Target || gameManager.GetGeneratorMode() == GameMode.Trees) return;

        if(value > threshold)
        {
            baseRotation = thisTransform.localEulerAngles;
            animator.SetTrigger("close");
            isClosed = true;

            SoundManager.Play("bgEffect");

            // A running spin is stopped first, so two close swipes leave only the newest spin.
            StopRotate();
            rotateCoroutine = StartCoroutine(Rotate());
        }
        else
        {
            isClosed = false;
        }
    }

    private IEnumerator Rotate()
    {
        // Angular velocity is sampled one frame apart, and the torque pushes the way it changed:
        // start 2.0 and end 1.5 give -1, while equal values give +1.
        var start = rig.angularVelocity.z;

        yield return null;

        var end = rig.angularVelocity.z;

        var direction = start > end ? -1 : 1;
        var t = Time.time;

        while (Time.time - t <= curvTurboLength)
        {
            var y = curveTurbo.Evaluate(Time.time - t);

            // curveTurbo's value at the elapsed time, times force, is added as torque on Z each
            // frame.
            rig.AddTorque(0f, 0f, direction * y * force);

            yield return null;
        }

        t = Time.time;
        var turboSpeed = rig.angularVelocity.z;

        while (Time.time - t <= curveStopLength)
        {
            var y = curveStop.Evaluate(Time.time - t);
            // y = 0 keeps turboSpeed and y = 1 gives 0; with turboSpeed 8 and y 0.25 the result is
            // 6.
            var lerped = Mathf.Lerp(turboSpeed, 0, y);

            // Replacing the whole vector also zeroes any X and Y spin during the brake.
            rig.angularVelocity = new Vector3(0f, 0f, lerped);

            // The local Z position is pinned to 0 every frame while braking.
            thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, thisTransform.localPosition.y, 0f);

            yield return null;
        }

        rig.angularVelocity = Vector3.zero;
        t = Time.time;

        var localEulerZ = thisTransform.localEulerAngles.z;
        var target = 0;

        // Maps 350 to -10 so the lerp toward 0 goes the short way instead of back through 340
        // degrees.
        if (localEulerZ > 180) localEulerZ -= 360;

        while (Time.time - t <= curveStopLength)
        {
            var y = curveStop.Evaluate(Time.time - t);
            var lerped = Mathf.Lerp(localEulerZ, target, y);

            // X and Y are held at 0 and -20 for the whole ease, whatever they were before.
            thisTransform.localEulerAngles = new Vector3(0f, -20f, lerped);

            yield return null;
        }
    }

    public void OnGameOver(ref Collider col)
    {
        StopRotate();
    }

    public void OnSwitchMode(GameMode mode)
    {
        StopRotate();
        ResetAnim();
    }

    public void OnRestart()
    {
        StopRotate();
        ResetAnim();
    }

    public void OnKnifeThrusted(Vector3 pos, bool newThrust)
    {
        StopRotate();

        // StopRotate runs before this check, so a thrust halts the spin in every mode.
        if (gameManager.GetGeneratorMode() == GameMode.Target || gameManager.GetGeneratorMode() == GameMode.Trees || !isClosed) return;

        particles.Play();

        animator.SetTrigger("open");
    }

    /// <summary>
    /// Present for the interface; target hits change nothing here.
    /// </summary>
    public void OnKnifeTarget(ref int points)
    {
    }

    private void ResetAnim()
    {
        animator.SetTrigger("reset");
    }
}
