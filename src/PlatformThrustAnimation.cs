/*
 * Plays the Animator's "action" trigger when the thrust event names this object's own collider,
 * and "reset" when the platform add-on is reset. It listens only while enabled.
 */
using UnityEngine;

public class PlatformThrustAnimation : BasePlatformAdd
{
    private Collider thisCollider;
    private Animator animator;

    private void Awake()
    {
        thisCollider = GetComponent<Collider>();
        animator = GetComponent<Animator>();
    }

    public override void ResetAdd()
    {
        animator.SetTrigger("reset");
    }

    private void OnEnable()
    {
        EventManager.onNewThrust += OnNewThrust;
    }

    private void OnDisable()
    {
        EventManager.onNewThrust -= OnNewThrust;
    }

    private void OnNewThrust(ref Collider col, bool newThrust)
    {
        // The check compares references, so a thrust on any other collider, even one on a child,
        // is ignored.
        if(col == thisCollider) animator.SetTrigger("action");
    }
}
