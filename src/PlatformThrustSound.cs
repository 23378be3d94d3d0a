/*
 * Plays a configured sound whenever the global thrust event names this platform's collider. It
 * listens only while the component is enabled, so disabled platforms stay silent.
 */
using UnityEngine;
using Scripts.Utilities;

public class PlatformThrustSound : MonoBehaviour
{
    /// <summary>
    /// Key handed to SoundManager.Play; it is set in the Inspector.
    /// </summary>
    [SerializeField] private string soundKey;

    private Collider thisCollider;
    private Transform colliderTransform;

    private void Awake()
    {
        // Prefers a collider on the first child. If there is no child, or that child has none, it
        // falls back to a collider on this object, and the thrust event must name whichever one
        // was found.
        if(transform.childCount > 0)
        {
            colliderTransform = transform.GetChild(0);
            thisCollider = colliderTransform.GetComponent<Collider>();
        }

        if(thisCollider == null) thisCollider = GetComponent<Collider>();
    }

    private void OnEnable()
    {
        EventManager.onNewThrust += OnNewThrust;
    }

    private void OnDisable()
    {
        EventManager.onNewThrust -= OnNewThrust;
    }

    /// <summary>
    /// newThrust is not used here; any thrust on this collider plays the sound.
    /// </summary>
    private void OnNewThrust(ref Collider col, bool newThrust)
    {
        if(col == thisCollider)
        {
            SoundManager.Play(soundKey);
        }
    }
}
