/*
 * Ends the game when the knife strikes something between a swipe and the next thrust or hit.
 * canOver is set by a swipe and cleared by thrust, target hit, game over and ResetKnife. While it
 * is set, OnCollisionEnter checks the first contact and calls GameOver on the parent KnifeControl.
 * ResetKnife also clears the handle's local z rotation on restart, mode switch and disable.
 */
using UnityEngine;

public class PizzaControl : MonoBehaviour {
    [SerializeField] Transform handleTransform;
    KnifeControl knifeControl;

    bool canOver;

    void Awake () {
        // GetComponentInParent also checks this object before its ancestors.
        knifeControl = GetComponentInParent<KnifeControl> ();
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

    void OnKnifeTarget (ref int points) {
        canOver = false;
    }

    void OnKnifeThrusted (Vector3 pos, bool newThrust) {
        canOver = false;
    }
    void OnGameOver (ref Collider col) {
        canOver = false;
    }

    void OnKnifeSwiped (ref float value) {
        canOver = true;
    }

    void OnRestart () {
        ResetKnife ();
    }

    void OnSwitchMode (GameMode mode) {
        ResetKnife ();
    }

    void ResetKnife () {
        // Keeps the handle's x and y angles and only zeroes the roll around z.
        handleTransform.localEulerAngles = new Vector3 (handleTransform.localEulerAngles.x, handleTransform.localEulerAngles.y, 0f);
        canOver = false;
    }

    void OnCollisionEnter (Collision collision) {
        // Collisions while not armed are ignored, so a resting or thrusting knife never ends the
        // game here.
        if (!canOver) {
            return;
        }
        // Only the first contact is used; thisCollider tells which of this body's colliders
        // touched, which the Handle check below needs.
        ContactPoint contact = collision.contacts[0];
        Vector3 point = contact.point;
        Collider thisCollider = contact.thisCollider;
        Collider other = collision.collider;
        Transform otherTrans = other.transform;

        // Either the other object carries the GameOverTrigger tag or the touching collider on this
        // side is the Handle; both pass the other collider and contact point to GameOver.
        if (otherTrans.CompareTag ("GameOverTrigger") || thisCollider.CompareTag ("Handle")) {
            knifeControl.GameOver (ref other, ref point);
            return;
        }

    }
}
