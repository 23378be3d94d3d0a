/*
 * Drives a toucan's cry, Animator and main particles from knife events. A swipe starts the cry
 * loop at most once per run, sets the "fly" trigger and enables emission. A thrust or target hit
 * stops the loop, sets "hit" and disables emission. Game over, mode switch and disable call
 * ResetTucan, which also clears run and sets the "reset" trigger.
 */
using UnityEngine;

public class TucanControl : MonoBehaviour {

    [SerializeField] ParticleSystem particlesMainSystem;

    ParticleSystem.EmissionModule particlesMainEmission;
    Animator animator;
    GameManager gameManager;

    /// <summary>
    /// Handle of the playing cry loop; null means there is nothing to stop.
    /// </summary>
    int? soundLink;
    /// <summary>
    /// Guards against starting a second loop; only ResetTucan clears it.
    /// </summary>
    private bool run;

    void Awake () {

        gameManager = ServiceProvider.GameManager;
        animator = GetComponent<Animator> ();

        particlesMainEmission = particlesMainSystem.emission;

        run = false;
    }

    void OnEnable () {

        EventManager.onKnifeSwiped += OnKnifeSwiped;
        EventManager.onGameOver += OnGameOver;
        EventManager.onSwitchMode += OnSwitchMode;
        EventManager.onKnifeThrusted += OnKnifeThrusted;
        EventManager.onKnifeTarget += OnKnifeTarget;
    }

    void OnDisable () {

        ResetTucan ();

        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onSwitchMode -= OnSwitchMode;
        EventManager.onKnifeThrusted -= OnKnifeThrusted;
        EventManager.onKnifeTarget -= OnKnifeTarget;

    }

    void OnGameOver (ref Collider col) {
        ResetTucan ();
    }

    private void ResetTucan () {
        run = false;
        if (soundLink != null) {
            SoundManager.Stop (soundLink);
        }
        soundLink = null;
        // The reset trigger is set only when the Animator reports it is initialized, since
        // ResetTucan also runs from OnDisable.
        if (animator.isInitialized) {
            animator.SetTrigger ("reset");
        }
        particlesMainEmission.enabled = false;
    }

    void OnKnifeSwiped (ref float value) {

        if (gameManager.playerDataU1.sound && run == false) {
            soundLink = SoundManager.PlayLooped ("tukanCry");
            run = true;
        }
        animator.SetTrigger ("fly");
        particlesMainEmission.enabled = true;
    }

    void OnSwitchMode (GameMode mode) {
        ResetTucan ();
    }

    void OnKnifeThrusted (Vector3 pos, bool newThrust) {
        Thrust ();
    }

    void OnKnifeTarget (ref int points) {
        Thrust ();
    }

    void Thrust () {
        // Stops the loop but leaves run true, so later swipes stay silent until a game over, mode
        // switch or disable runs ResetTucan.
        if (soundLink != null) {
            SoundManager.Stop (soundLink);
        }
        soundLink = null;

        animator.SetTrigger ("hit");
        particlesMainEmission.enabled = false;
    }

}
