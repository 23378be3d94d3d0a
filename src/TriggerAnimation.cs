/*
 * Plays a platform add-on's "action" animation and "platformApple" sound once when a blade,
 * non-hit blade or handle enters its trigger; ResetAdd fires "reset" and rearms it.
 */
using UnityEngine;

public class TriggerAnimation : BasePlatformAdd
{
    private Animator anim;
    private bool played;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (played) return;

        if(other.CompareTag("NonHitBlade") || other.CompareTag("Blade") || other.CompareTag("Handle"))
        {
            played = true;

            anim.SetTrigger("action");

            SoundManager.Play("platformApple");
        }
    }

    public override void ResetAdd()
    {
        // The trigger is skipped while anim is not yet cached, but the add-on is rearmed either
        // way.
        if(anim != null) anim.SetTrigger("reset");

        played = false;
    }
}
