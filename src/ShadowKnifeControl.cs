/*
 * Hides the knife a short while after a thrust or game over and shows it again on the next swipe.
 * A swipe cancels any pending fade, emits entry particles if the knife was hidden, and sets ready.
 * StartInvis schedules InvisCoroutine only while ready, which plays a sound and exit particles,
 * then turns the renderer off. Mode switch and disable cancel the fade, show the renderer and
 * clear ready.
 */
using System.Collections;
using UnityEngine;

public class ShadowKnifeControl : MonoBehaviour, IKnivesActions {
    [SerializeField] ParticleSystem particlesExit;
    [SerializeField] ParticleSystem particlesEnter;

    Renderer renderer;
    Coroutine invisCoroutine;
    WaitForSeconds wait3s;
    WaitForSeconds wait02s;
    bool ready;

    void Awake () {
        renderer = GetComponent<Renderer> ();
        // The first delay is 2 s and the second 0.2 s; both are reused by every InvisCoroutine
        // run.
        wait3s = new WaitForSeconds (2f);
        wait02s = new WaitForSeconds (.2f);
        ready = false;
    }

    void OnEnable () {
        EventManager.onKnifeSwiped += OnKnifeSwiped;
        EventManager.onGameOver += OnGameOver;
        EventManager.onKnifeThrusted += OnKnifeThrusted;
        EventManager.onSwitchMode += OnSwitchMode;
    }

    void OnDisable () {
        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        EventManager.onGameOver -= OnGameOver;
        EventManager.onKnifeThrusted -= OnKnifeThrusted;
        EventManager.onSwitchMode -= OnSwitchMode;
        if (invisCoroutine != null) {
            StopCoroutine (invisCoroutine);
        }
        renderer.enabled = true;
        ready = false;
    }

    public void OnSwitchMode (GameMode mode) {
        if (invisCoroutine != null) {
            StopCoroutine (invisCoroutine);
        }
        renderer.enabled = true;
        ready = false;
    }
    public void OnGameOver (ref Collider col) {
        StartInvis ();
    }
    public void OnKnifeSwiped (ref float value) {
        if (invisCoroutine != null) {
            StopCoroutine (invisCoroutine);
        }
        if (!renderer.enabled) {
            // The 20 entry particles appear only when returning from hidden, not on every swipe.
            particlesEnter.Emit (20);
            renderer.enabled = true;
        }
        ready = true;
    }

    public void OnKnifeThrusted (Vector3 pos, bool newThrust) {
        StartInvis ();
    }

    void StartInvis () {
        if (invisCoroutine != null) {
            StopCoroutine (invisCoroutine);
        }
        // Without a swipe since the last mode switch nothing is scheduled, so a thrust then leaves
        // the knife visible; ready is not cleared on hiding, so a second thrust replays the fade
        // sequence.
        if (ready) {
            invisCoroutine = StartCoroutine (InvisCoroutine ());
        }

    }

    IEnumerator InvisCoroutine () {
        yield return wait3s;
        SoundManager.Play ("rikiPuf");
        particlesExit.Emit (20);
        yield return wait02s;
        renderer.enabled = false;
        // Clearing the handle lets later cancels skip StopCoroutine once hiding is done.
        invisCoroutine = null;
    }

    public void OnRestart () { }

    public void OnKnifeTarget (ref int points) { }
}
