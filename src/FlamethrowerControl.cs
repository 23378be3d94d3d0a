/*
 * Shows a flamethrower's flame and failure effects from knife events. A thrust or a target hit
 * calls Thrust, which shows the flame and, on the first call since the last reset with sound on,
 * plays a start sound and keeps the fire loop's handle. Game over shows the failure object only if
 * a thrust ran, then does a partial reset that keeps it visible until the next swipe hides it.
 * Mode switches and disabling do a full reset that hides both objects.
 */
using UnityEngine;

public class FlamethrowerControl : MonoBehaviour
{
    [SerializeField] private GameObject particlesMainGo;
    [SerializeField] private GameObject particlesFailGo;

    private GameManager gameManager;
    private int? soundLink;
    private bool run;

    private void Awake()
    {
        gameManager = ServiceProvider.GameManager;

        run = false;
    }

    private void OnEnable()
    {
        EventManager.onKnifeSwiped += OnKnifeSwiped;
        EventManager.onGameOver += OnGameOver;
        EventManager.onSwitchMode += OnSwitchMode;
        EventManager.onKnifeThrusted += OnKnifeThrusted;
        EventManager.onKnifeTarget += OnKnifeTarget;
    }

    private void OnDisable()
    {
        ResetFlamer();

        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onSwitchMode -= OnSwitchMode;
        EventManager.onKnifeThrusted -= OnKnifeThrusted;
        EventManager.onKnifeTarget -= OnKnifeTarget;
    }

    private void OnGameOver(ref Collider col)
    {
        // run is set by the first thrust since the last reset, with sound on or off.
        if(run) particlesFailGo.SetActive(true);

        ResetFlamer(false);
    }

    /// <summary>
    /// full = false leaves particlesFailGo as it is, which is how game over keeps the failure
    /// effect on screen.
    /// </summary>
    private void ResetFlamer(bool full = true)
    {
        run = false;

        if(soundLink != null) SoundManager.Stop(soundLink);

        soundLink = null;

        particlesMainGo.SetActive(false);

        if(full) particlesFailGo.SetActive(false);
    }

    /// <summary>
    /// Only the failure effect is hidden here; the flame and its loop keep going until a reset.
    /// </summary>
    private void OnKnifeSwiped(ref float value)
    {
        particlesFailGo.SetActive(false);
    }

    private void OnSwitchMode(GameMode mode)
    {
        ResetFlamer();
    }

    private void OnKnifeThrusted(Vector3 pos, bool newThrust)
    {
        Thrust();
    }

    private void OnKnifeTarget(ref int points)
    {
        Thrust();
    }

    private void Thrust()
    {
        // Only the first call after a reset can start sounds, because run is set below whatever
        // the sound setting; turning sound on mid-run starts no loop until the next reset.
        if (gameManager.playerDataU1.sound && !run)
        {
            SoundManager.Play("flamethrowerStart");

            soundLink = SoundManager.PlayLooped("flamethrowerFire");
        }

        run = true;
        particlesMainGo.SetActive(true);
    }
}
