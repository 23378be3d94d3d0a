/*
 * Drives a saw's looping sound, two particle emitters and its Animator from knife events. A swipe
 * starts the "sawIdle" loop if sound is on in player data, then switches on the main emitter and
 * the animator and turns the thrust emitter off. A thrust switches the thrust emitter on. Game
 * over, a mode switch and disabling all go through ResetSaw, which stops the loop and turns every
 * effect off.
 */
using UnityEngine;

public class ChainSawControl : MonoBehaviour
{
    [SerializeField] private ParticleSystem particlesMainSystem;
    [SerializeField] private ParticleSystem particlesThrustSystem;

    private ParticleSystem.EmissionModule particlesMainEmission;
    private ParticleSystem.EmissionModule particlesThrustEmission;
    private Animator animator;
    private GameManager gameManager;
    private int? soundLink;
    /// <summary>
    /// True from the swipe that starts the idle loop until the next ResetSaw, so repeated swipes
    /// never stack a second loop.
    /// </summary>
    private bool run;

    private void Awake()
    {
        gameManager = ServiceProvider.GameManager;
        animator = GetComponent<Animator>();

        // EmissionModule copies still act on the live particle system, so setting enabled on these
        // cached fields is enough.
        particlesMainEmission = particlesMainSystem.emission;
        particlesThrustEmission = particlesThrustSystem.emission;

        run = false;
    }

    private void OnEnable()
    {
        EventManager.onKnifeSwiped += OnKnifeSwiped;
        EventManager.onGameOver += OnGameOver;
        EventManager.onSwitchMode += OnSwitchMode;
        EventManager.onKnifeThrusted += OnKnifeThrusted;
    }

    private void OnDisable()
    {
        // The reset runs before unsubscribing, so a disable during a run still stops the loop
        // sound.
        ResetSaw();

        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onSwitchMode -= OnSwitchMode;
        EventManager.onKnifeThrusted -= OnKnifeThrusted;
    }

    private void OnGameOver(ref Collider col)
    {
        ResetSaw();
    }

    private void ResetSaw()
    {
        run = false;

        if (soundLink != null) SoundManager.Stop(soundLink);

        soundLink = null;

        particlesMainEmission.enabled = false;
        particlesThrustEmission.enabled = false;

        animator.enabled = false;
    }

    private void OnKnifeSwiped(ref float value)
    {
        // With sound off, run stays false, so a later swipe can still start the loop once sound is
        // on; the particles and animator below switch on either way.
        if (gameManager.playerDataU1.sound && !run)
        {
            soundLink = SoundManager.PlayLooped("sawIdle");

            run = true;
        }

        particlesMainEmission.enabled = true;

        animator.enabled = true;

        // A swipe hides the thrust effect that OnKnifeThrusted last switched on.
        particlesThrustEmission.enabled = false;
    }

    private void OnSwitchMode(GameMode mode)
    {
        ResetSaw();
    }

    private void OnKnifeThrusted(Vector3 pos, bool newThrust)
    {
        particlesThrustEmission.enabled = true;
    }
}
