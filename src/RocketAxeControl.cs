/*
 * Adds a rocket boost to an axe when its spin drops after a swipe. Each swipe restarts
 * TurboCoroutine, which samples z angular velocity, waits startTimer seconds and samples again. If
 * the value fell, it starts the start sound and idle loop once, enables the main particles and
 * applies curve-shaped torque for the curve's length; otherwise it resets. ResetAxe, also run on
 * game over, mode switch and disable, stops the coroutine, particles and loop.
 */
using System.Collections;
using UnityEngine;

public class RocketAxeControl : MonoBehaviour {
    [SerializeField] float startTimer;
    [SerializeField] AnimationCurve curve;
    [SerializeField] ParticleSystem particlesMainSystem;

    ParticleSystem.EmissionModule particlesMainEmission;

    /// <summary>
    /// Time of the curve's last key, which sets how long torque is applied: a last key at 1.5 gives
    /// about 1.5 s of boost.
    /// </summary>
    float curveLength;

    Rigidbody thisRig;

    WaitForSeconds wait;

    Coroutine turbo;
    GameManager gameManager;

    int? soundLink;
    bool run;

    void Awake () {
        thisRig = GetComponent<Rigidbody> ();

        gameManager = ServiceProvider.GameManager;

        particlesMainEmission = particlesMainSystem.emission;

        // Built from startTimer in Awake, so a later change to startTimer does not alter the
        // delay.
        wait = new WaitForSeconds (startTimer);

        curveLength = curve.keys[curve.length - 1].time;

        run = false;
    }

    void OnEnable () {
        EventManager.onKnifeSwiped += OnKnifeSwiped;
        EventManager.onGameOver += OnGameOver;
        EventManager.onSwitchMode += OnSwitchMode;
    }
    void OnDisable () {
        ResetAxe ();
        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onSwitchMode -= OnSwitchMode;
    }

    void ResetAxe () {
        // A fresh swipe stops the previous turbo before overwriting it, so this stops the only one.
        if (turbo != null) {
            StopCoroutine (turbo);
        }
        particlesMainEmission.enabled = false;
        run = false;
        if (soundLink != null) {
            SoundManager.Stop (soundLink);
        }
        soundLink = null;
    }

    void OnGameOver (ref Collider col) {
        ResetAxe ();
    }

    void OnSwitchMode (GameMode mode) {
        ResetAxe ();
    }

    void OnKnifeSwiped (ref float value) {
        if (turbo != null) {
            StopCoroutine (turbo);
        }
        turbo = StartCoroutine (TurboCoroutine ());
    }

    IEnumerator TurboCoroutine () {
        float startSpin = thisRig.angularVelocity.z;
        yield return wait;
        float endSpin = thisRig.angularVelocity.z;
        // Compares signed values, not magnitudes: 5 then 3 boosts, while -2 then -1 resets because
        // -2 is not greater than -1.
        if (startSpin > endSpin) {
            if (gameManager.playerDataU1.sound && run == false) {
                SoundManager.Play ("fireaxeStart");
                soundLink = SoundManager.PlayLooped ("fireaxeIdle");
                run = true;
            }
            particlesMainEmission.enabled = true;
            float currTime = Time.time;
            // The <= keeps the loop running through a frame that lands exactly on the curve's end
            // time.
            while (Time.time - currTime <= curveLength) {
                float curveValue = curve.Evaluate (Time.time - currTime);
                // Torque scales with mass so the boost feels alike for different masses; a curve
                // value of 0.2 on a 2 kg body gives -4000 about z each frame.
                thisRig.AddTorque (0f, 0f, -curveValue * 10000f * thisRig.mass, ForceMode.Force);
                yield return null;
            }
        } else {
            ResetAxe ();
        }

    }

}
