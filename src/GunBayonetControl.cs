/*
 * Fires a weapon animation on strong swipes and plays the shot's particles and sound. Awake caches
 * components and delay objects, and OnEnable resets the Animator and subscribes to swipes. In
 * Meditation mode a swipe above animStep starts Animate, which waits until the body stops rising
 * before setting the "fire" trigger. Fire switches both particle objects on, plays fireSound and
 * schedules each object to switch off after its own delay.
 */
using System.Collections;
using UnityEngine;

public class GunBayonetControl : MonoBehaviour {
    [SerializeField] GameObject particlesGo;
    [SerializeField] GameObject cartridgesParticlesGo;
    /// <summary>
    /// Swipe values must be strictly greater than this to fire: with 0.5, a swipe of exactly 0.5
    /// does nothing.
    /// </summary>
    [SerializeField] float animStep;
    [SerializeField] string fireSound;

    Animator animator;
    Rigidbody rigibody;
    Coroutine animateCoroutine;
    Coroutine particlesCoroutine;
    Coroutine cartridgesCoroutine;
    GameManager gameManager;

    WaitForSeconds wait1s;
    WaitForSeconds wait2s;

    void Awake () {
        gameManager = ServiceProvider.GameManager;
        animator = GetComponent<Animator> ();
        rigibody = GetComponent<Rigidbody> ();

        // Built once and reused by every DisableSystem run, so no new wait object is allocated per
        // shot.
        wait1s = new WaitForSeconds (1f);
        wait2s = new WaitForSeconds (2f);
    }

    void OnEnable () {
        // Each enable restarts the Animator from its reset state, so a reused object does not
        // carry an earlier shot's animation.
        animator.SetTrigger ("reset");
        EventManager.onKnifeSwiped += OnKnifeSwiped;
    }

    void OnDisable () {
        EventManager.onKnifeSwiped -= OnKnifeSwiped;
        particlesGo.SetActive (false);
        cartridgesParticlesGo.SetActive (false);
    }

    void OnKnifeSwiped (ref float value) {
        if (value > animStep && gameManager.GetGeneratorMode () == GameMode.Meditation) {
            animateCoroutine = StartCoroutine (Animate ());
        }
    }

    // Coroutines
    IEnumerator Animate () {
        // Polls once per frame while the body moves upward, so the shot happens near the top of
        // the arc; if velocity.y is already 0 or negative the loop is skipped and the trigger is
        // set at once.
        while (rigibody.velocity.y > 0f) {
            yield return null;
        }
        animator.SetTrigger ("fire");
    }

    // Actions Events
    public void Fire () {
        // Objects left active by an earlier shot are switched off first, so every shot takes each
        // object through a disable and enable cycle.
        if (particlesGo.activeSelf) {
            particlesGo.SetActive (false);
        }
        if (cartridgesParticlesGo.activeSelf) {
            cartridgesParticlesGo.SetActive (false);
        }
        particlesGo.SetActive (true);
        cartridgesParticlesGo.SetActive (true);
        SoundManager.Play (fireSound);
        // Muzzle particles clear after 1 s and cartridges after 2 s, counted from the latest shot;
        // these coroutines are not stopped on disable.
        if (particlesCoroutine != null) StopCoroutine (particlesCoroutine);
        if (cartridgesCoroutine != null) StopCoroutine (cartridgesCoroutine);
        particlesCoroutine = StartCoroutine (DisableSystem (particlesGo, wait1s));
        cartridgesCoroutine = StartCoroutine (DisableSystem (cartridgesParticlesGo, wait2s));
    }
    /// <summary>
    /// Turns the given object off after the given wait; Fire passes the 1 s wait for muzzle
    /// particles and the 2 s wait for cartridges.
    /// </summary>
    IEnumerator DisableSystem (GameObject go, WaitForSeconds wait) {
        yield return wait;
        go.SetActive (false);
    }
}
