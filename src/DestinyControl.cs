/*
 * Shows a knife's particle effect and its "destinyIdle" loop while swiping. A swipe enables
 * emission and, if sound is on and no loop is running, starts the loop once. Game over, a mode
 * switch and disabling reset it, stopping the loop and emission; thrusts change nothing.
 */
using UnityEngine;

public class DestinyControl : MonoBehaviour
{
    [SerializeField] private ParticleSystem particlesMainSystem;

    private ParticleSystem.EmissionModule particlesMainEmission;
    private GameManager gameManager;
    private int? soundLink;
    /// <summary>
    /// Set only when the loop actually starts and cleared by ResetKnife, so repeated swipes keep a
    /// single loop.
    /// </summary>
    private bool run;

    private void Awake()
    {
        gameManager = ServiceProvider.GameManager;
        particlesMainEmission = particlesMainSystem.emission;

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
        ResetKnife();

        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onSwitchMode -= OnSwitchMode;
        EventManager.onKnifeThrusted -= OnKnifeThrusted;
    }

    private void OnGameOver(ref Collider col)
    {
        ResetKnife();
    }

    private void ResetKnife()
    {
        run = false;

        // soundLink is null when no loop was started or it was already stopped, so Stop is
        // skipped.
        if (soundLink != null) SoundManager.Stop(soundLink);

        soundLink = null;

        particlesMainEmission.enabled = false;
    }

    private void OnKnifeSwiped(ref float value)
    {
        if (gameManager.playerDataU1.sound && !run)
        {
            soundLink = SoundManager.PlayLooped("destinyIdle");

            run = true;
        }

        particlesMainEmission.enabled = true;
    }

    private void OnSwitchMode(GameMode mode)
    {
        ResetKnife();
    }

    /// <summary>
    /// Subscribed but empty, so a thrust leaves emission and sound as the last swipe set them.
    /// </summary>
    private void OnKnifeThrusted(Vector3 pos, bool newThrust)
    {
    }
}
