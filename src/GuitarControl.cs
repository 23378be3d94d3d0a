/*
 * Ties a guitar theme and animation to knife swipes. The first swipe with music on calls
 * PlayGuitarTheme with true as its first argument and fires the "action" trigger; run blocks
 * further starts. Game over, a mode switch and disabling call ResetGuitar, which calls
 * PlayGuitarTheme with false as its first argument and fires "reset".
 */
using UnityEngine;

public class GuitarControl : MonoBehaviour
{
    private Animator animator;
    private GameManager gameManager;
    private SoundController soundController;
    private bool run;

    private void Awake()
    {
        gameManager = ServiceProvider.GameManager;
        soundController = ServiceProvider.SoundController;
        animator = GetComponent<Animator>();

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
        ResetGuitar();

        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onSwitchMode -= OnSwitchMode;
        EventManager.onKnifeThrusted -= OnKnifeThrusted;
    }

    private void OnGameOver(ref Collider col)
    {
        ResetGuitar();
    }

    private void ResetGuitar()
    {
        run = false;

        soundController.PlayGuitarTheme(false,false,true);

        // The trigger is sent only once the Animator is initialized; the theme call above runs
        // either way.
        if (animator.isInitialized) animator.SetTrigger("reset");
    }

    private void OnKnifeSwiped(ref float value)
    {
        // Gated on the music setting, where the other knife controls check sound.
        if (gameManager.playerDataU1.music && !run)
        {
            soundController.PlayGuitarTheme(true,false,true);

            run = true;

            animator.SetTrigger("action");
        }
    }

    private void OnSwitchMode(GameMode mode)
    {
        ResetGuitar();
    }

    private void OnKnifeThrusted(Vector3 pos, bool newThrust)
    {
    }
}
