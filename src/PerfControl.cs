/*
 * Runs the saw's idle loop, Animator and thrust particles from knife events. A swipe starts the
 * looped sound at most once per run, enables the Animator and turns thrust emission off; a thrust
 * turns the emission on. Game over, mode switch and disable all call ResetSaw, which stops the
 * loop, clears the flags and disables both emission and Animator.
 */
using UnityEngine;

public class PerfControl : MonoBehaviour {
    [SerializeField] ParticleSystem particlesThrustSystem;

    ParticleSystem.EmissionModule particlesThrustEmission;
    Animator animator;
    GameManager gameManager;

    /// <summary>
    /// Handle returned by PlayLooped; null means no loop is playing that ResetSaw needs to stop.
    /// </summary>
    int? soundLink;
    /// <summary>
    /// Stays true from the first sounded swipe until ResetSaw, so repeated swipes do not stack
    /// extra loops.
    /// </summary>
    private bool run;

    void Awake () {

        gameManager = ServiceProvider.GameManager;

        animator = GetComponent<Animator> ();

        // The cached EmissionModule writes through to the particle system, so later handlers
        // toggle emission without fetching it again.
        particlesThrustEmission = particlesThrustSystem.emission;

        run = false;
    }

    void OnEnable () {

        EventManager.onKnifeSwiped += OnKnifeSwiped;
        EventManager.onGameOver += OnGameOver;
        EventManager.onSwitchMode += OnSwitchMode;
        EventManager.onKnifeThrusted += OnKnifeThrusted;
    }

    void OnDisable () {

        ResetSaw ();

        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onSwitchMode -= OnSwitchMode;
        EventManager.onKnifeThrusted -= OnKnifeThrusted;

    }

    void OnGameOver (ref Collider col) {
        ResetSaw ();
    }

    private void ResetSaw () {
        run = false;
        if (soundLink != null) {
            SoundManager.Stop (soundLink);
        }
        soundLink = null;

        particlesThrustEmission.enabled = false;
        animator.enabled = false;
    }

    void OnKnifeSwiped (ref float value) {

        // With sound off, run stays false, so a later swipe made after sound is turned on still
        // starts the loop.
        if (gameManager.playerDataU1.sound && run == false) {
            soundLink = SoundManager.PlayLooped ("perfIdle");
            run = true;
        }
        animator.enabled = true;
        particlesThrustEmission.enabled = false;
    }

    void OnSwitchMode (GameMode mode) {
        ResetSaw ();
    }

    void OnKnifeThrusted (Vector3 pos, bool newThrust) {
        particlesThrustEmission.enabled = true;
    }

}
