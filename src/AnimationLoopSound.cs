/*
 * Keeps one looped sound, chosen by the serialized key, playing while this component is enabled,
 * and stops it on disable.
 */
using UnityEngine;
using UnityEngine.Events;



public class AnimationLoopSound : MonoBehaviour
{
    [SerializeField] private string key;

    private int? soundLink = null;

    private void OnEnable()
    {
        if (soundLink == null)
            soundLink = SoundManager.PlayLooped(key);
    }

    private void OnDisable()
    {
        SoundManager.Stop(soundLink);
        soundLink = null;
    }
}
