/*
 * Controls an animated race cask on a platform: an Animator plus an AudioSource whose sound
 * follows the player setting. A thrust on the cask's child collider, or the first-generation event
 * naming this object, plays "reset" and silences the audio. ResetAdd returns it to "idle" and
 * turns the audio back on if sound is enabled. Event handlers are subscribed only while the object
 * is enabled.
 */
using UnityEngine;
using Scripts.Utilities;

public class RaceCaskControl : BasePlatformAdd
{
    private Animator anim;
    private Collider thisCollider;
    private Transform colliderTransform;
    private AudioSource aSource;
    private GameManager gameManager;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        aSource = GetComponent<AudioSource>();
        // Needs a child with a collider; only that child collider is matched against thrust
        // events.
        colliderTransform = transform.GetChild(0);
        thisCollider = colliderTransform.GetComponent<Collider>();
        gameManager = ServiceProvider.GameManager;
    }

    private void OnEnable()
    {
        EventManager.onNewThrust += OnNewThrust;
        EventManager.onFirstGeneration += FirstGeneration;
        // Follows the sound setting each time it is enabled, as ResetAdd does.
        aSource.enabled = gameManager.playerDataU1.sound;
    }

    private void OnDisable()
    {
        EventManager.onNewThrust -= OnNewThrust;
        EventManager.onFirstGeneration -= FirstGeneration;
    }

    /// <summary>
    /// The anim null check also guards aSource, though the two are fetched separately in Awake.
    /// </summary>
    private void OnNewThrust(ref Collider col, bool newThrust)
    {
        if (col == thisCollider && anim != null)
        {
            anim.SetTrigger("reset");
            aSource.enabled = false;
        }
    }

    /// <summary>
    /// The audio is restored only when an Animator exists; otherwise reset changes nothing.
    /// </summary>
    public override void ResetAdd()
    {
        if (anim != null)
        {
            anim.SetTrigger("idle");
            aSource.enabled = gameManager.playerDataU1.sound;
        }
    }

    /// <summary>
    /// Matches on this object's own transform, not the collider child.
    /// </summary>
    private void FirstGeneration(Transform tr)
    {
        if (transform == tr && anim != null)
        {
            anim.SetTrigger("reset");
            aSource.enabled = false;
        }
    }
}
