/*
 * Plays one-shot sounds named by animation events, stopping the previous sound first, and stops
 * the current one on disable.
 */
using UnityEngine;

public class AnimationSoundReciever : MonoBehaviour
{
    private int? link = null;
    public void Sound(string value)
    {
        if (link != null)
            SoundManager.Stop(link);
        link = SoundManager.PlayOneShoot(value);
    }

    private void OnDisable()
    {
        SoundManager.Stop(link);
        link = null;
    }
}
