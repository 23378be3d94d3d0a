// Stand-in for Unity's audio types (AudioSource, AudioClip, AudioRolloffMode): plain, nothing is
// heard. A source holds its settings, Play/Stop/Pause set isPlaying, PlayOneShot records the clip.
// Written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        /// <summary>Seconds; a plain field so scene data can give a clip its length.</summary>
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>Every clip given to PlayOneShot, in order (the record tests read).</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { oneShots.Add(clip); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { oneShots.Add(clip); }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }
}
