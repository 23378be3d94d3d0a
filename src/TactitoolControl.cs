/*
 * Adds a random laser-guided drop to strong swipes in Meditation mode. A swipe above threshold has
 * a 1 in 3 chance to restart Navigation, which after 1 s plays a sound, shows the laser, freezes
 * the body as kinematic and turns it from its current local rotation toward identity along the
 * curve. It then makes the body dynamic again and pushes it down with an impulse. Game over, mode
 * switch, restart, thrust and disable all call ResetKnife, which hides the laser and stops the
 * coroutine.
 */
using System.Collections;
using UnityEngine;

public class TactitoolControl : MonoBehaviour {
    [SerializeField] GameObject laserBeam;
    [SerializeField] AnimationCurve curve;
    [SerializeField] float force;
    [SerializeField] float threshold;

    GameManager gameManager;
    Transform thisTransform;
    Rigidbody rig;
    Coroutine navigationCoroutine;
    WaitForSeconds wait1s;
    float curveLenght;

    void Awake () {
        rig = GetComponent<Rigidbody> ();
        gameManager = ServiceProvider.GameManager;
        thisTransform = transform;
        // Time of the curve's last key sets how long the rotation lasts.
        curveLenght = curve.keys[curve.length - 1].time;
        wait1s = new WaitForSeconds (1f);
    }

    void OnEnable () {
        EventManager.onKnifeSwiped += OnKnifeSwiped;
        EventManager.onGameOver += OnGameOver;
        EventManager.onSwitchMode += OnSwitchMode;
        EventManager.onRestart += OnRestart;
        EventManager.onKnifeThrusted += OnKnifeThrusted;
        EventManager.onKnifeTarget += OnKnifeTarget;
    }

    void OnDisable () {
        ResetKnife ();
        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onSwitchMode -= OnSwitchMode;
        EventManager.onRestart -= OnRestart;
        EventManager.onKnifeThrusted -= OnKnifeThrusted;
        EventManager.onKnifeTarget -= OnKnifeTarget;
    }

    void ResetKnife () {
        laserBeam.SetActive (false);
        if (navigationCoroutine != null) {
            StopCoroutine (navigationCoroutine);
        }
    }

    void OnKnifeSwiped (ref float value) {
        bool canNavigate = gameManager.GetGeneratorMode () == GameMode.Meditation;
        // The integer overload excludes its max, so the roll yields 0, 1 or 2 and succeeds one
        // time in three; it is rolled on every swipe even when unused.
        bool randBool = Random.Range (0, 3) == 0;

        if (canNavigate) {
            if (randBool && value > threshold) {
                // Stops any earlier navigation and hides its laser before the new one starts.
                ResetKnife ();
                navigationCoroutine = StartCoroutine (Navigation ());
            }
        }
    }

    IEnumerator Navigation () {
        yield return wait1s;
        SoundManager.Play ("tacticalLazer");
        laserBeam.SetActive (true);
        // Velocities are zeroed before the body goes kinematic, so no motion from the swipe is
        // kept.
        rig.velocity = Vector3.zero;
        rig.angularVelocity = Vector3.zero;
        rig.isKinematic = true;

        float currTime = Time.time;
        Quaternion startDir = thisTransform.localRotation;
        Quaternion endDir = Quaternion.identity;

        while (Time.time - currTime <= curveLenght) {
            float curveVal = curve.Evaluate (Time.time - currTime);
            // LerpUnclamped lets curve values outside 0..1 overshoot; a value of 0 holds the start
            // rotation and 1 matches the parent's orientation.
            thisTransform.localRotation = Quaternion.LerpUnclamped (startDir, endDir, curveVal);
            yield return null;
        }

        rig.isKinematic = false;
        // The impulse points down world y with size force, so the speed gained depends on the
        // body's mass.
        rig.AddForce (0, -force, 0f, ForceMode.Impulse);
    }

    void OnGameOver (ref Collider col) {
        ResetKnife ();
    }

    void OnSwitchMode (GameMode mode) {
        ResetKnife ();
    }
    void OnRestart () {
        ResetKnife ();
    }

    void OnKnifeThrusted (Vector3 pos, bool newThrust) {
        ResetKnife ();
    }

    void OnKnifeTarget (ref int points) { }

}
