/*
 * Plays named clips from a SoundList asset that Init loads from Resources; Init must run before
 * any other call. PrepareAudioClip turns a name into one clip variant and a volume, or into null
 * when the name is unknown or throttled. A clip then plays on the reserved source, or at a point,
 * or on a pool SoundEntity. SoundManagerHelper runs the fades and the one-shot release timers as
 * coroutines on the container object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;

/// <summary>
/// A pool of AudioSources with integer handles. Play uses one shared source and needs no handle,
/// while PlayLooped takes a pool entry that stays busy until it is stopped, and PlayOneShoot one
/// that is freed when its clip ends.
/// </summary>
public static class SoundManager
{
    private static SoundEntity[] sourceList;
	private static Dictionary<int, SoundEntity> sourceLinks;
    /// <summary>
    /// Handles only go up, so a handle is never reused. Entries are never removed from sourceLinks,
    /// so an old handle still points to its source even after that source has been given to a new
    /// sound; Stop ignores such a handle.
    /// </summary>
    private static int link;

	private static SoundList list;
	private static AudioSource reservedSource;
	private static SoundManagerHelper helper;

    /// <summary>
    /// Gates Play and PlayOneShoot only, because PlayLooped never reads it. It has a setter and no
    /// getter.
    /// </summary>
    private static bool sound;
    public static bool Sound
    {
        set
        {
            sound = value;
        }
    }
	
    /// <summary>
    /// Scans the pool in order and returns the first free entry. When all entries are busy it
    /// returns null, and the callers then return a null handle.
    /// </summary>
    private static SoundEntity GetSoundEntity()
    {
        SoundEntity res = null;
        int len = sourceList.Length;
        for (int i = 0; i < len; i++)
        {
            if (sourceList[i].IsReady())
            {
                res = sourceList[i];
                break;
            }
        }
        if (res == null)
            Debug.LogWarning("No free AudioSource!");
        return res;
    }

    /// <summary>
    /// Each call builds a new pool and a new handle table, so handles from before the call are no
    /// longer in the table. A helper from an earlier call is kept, and its running fades and timers
    /// are stopped.
    /// </summary>
    public static void Init(int length)
    {
        sourceList = new SoundEntity[length];
		sourceLinks = new Dictionary<int, SoundEntity> ();
        GameObject container = new GameObject("SoundManagerContainer");
		reservedSource = container.AddComponent<AudioSource> ();
		list = Resources.Load("SoundData/SoundListData") as SoundList;
        for (int i = 0; i < length; i++)
        {
            GameObject go = new GameObject(i.ToString());
            go.transform.SetParent(container.transform, false);

            AudioSource source = go.AddComponent<AudioSource>();
            sourceList[i] = new SoundEntity();
            sourceList[i].SetSource(source);
        }

		if (helper != null) {
			helper.StopAllCoroutines ();
		} else {
			helper = container.AddComponent<SoundManagerHelper> ();
		}
    }
    
	/// <summary>
	/// Gives no handle, so the sound can't be stopped. PlayOneShot lets clips overlap on the one
	/// reserved source, and with pos set, Unity's PlayClipAtPoint plays the clip at that position.
	/// </summary>
	public static void Play(string name, Vector3? pos = null)
    {
        if (!sound) return;
        float curVolume = 0.0f;
		AudioClip clip = PrepareAudioClip (name, ref curVolume);

        if (clip == null) return;
        if (pos == null)
        {
			reservedSource.PlayOneShot(clip, curVolume);
        }
        else
        {
			AudioSource.PlayClipAtPoint(clip, pos.Value, curVolume);
        }
    }

    public static int? PlayOneShoot(string name, Vector3? pos = null)
    {
        if (!sound) return null;
        float curVolume = 0.0f;
        AudioClip audioClip = PrepareAudioClip(name, ref curVolume);

        if (audioClip == null) return null;

        SoundEntity source = GetSoundEntity();
        if (source == null) return null;

        // The entry does not loop, and the helper's timer frees it once the clip has had time to
        // finish.
        source.Play(audioClip, curVolume, pos, true);
        helper.StopOneShoot(source);

        link++;
        sourceLinks.Add(link, source);
		return link;
    }

	public static int? PlayLooped(string name, Vector3? pos = null, bool needFade = false)
	{
		float curVolume = 0.0f;
		AudioClip audioClip = PrepareAudioClip (name, ref curVolume);

		if (audioClip == null) return null;

		SoundEntity source = GetSoundEntity();
		if (source == null) return null;

		source.Play(audioClip, curVolume, pos, false);

		link++;
		sourceLinks.Add (link, source);

		// Fades in: PlayFade starts the volume at 0. Example: a volumeScale of 0.8 reaches 0.4
		// after half a second and 0.8 after one second.
		if (needFade)
			helper.PlayFade (source);

		return link;
	}	

	public static void Stop(int? link, bool needFade = false)
    {
		if (link == null)
			return;

		SoundEntity source = sourceLinks [link.Value];
		// Example: handle 3 took entry A and was stopped, then handle 5 got A. Stop(3) finds key 5
		// > 3 on A and returns, so the newer sound keeps playing.
		if (sourceLinks.Any (l => l.Key > link.Value && l.Value == source))
			return;

		// With a fade the entry stays busy until the fade ends, so GetSoundEntity doesn't hand it
		// out sooner.
		if (needFade)
			helper.StopFade(source);
		else
			source.Stop ();
	}

	private static AudioClip PrepareAudioClip(string name, ref float volume)
	{
		if (string.IsNullOrEmpty(name)) return null;
		
		int hash = name.GetHashCode();
		SoundList.Clip aClip = list.GetClip(hash);

		if (aClip == null)
		{
			Debug.LogWarning("AudioClip is null");
			return null;
		}

		volume = aClip.volumeScale;

		AudioClip curClip = null;
		// Random mode plays nothing while fewer than trottle seconds have passed since the clip's
		// last play; otherwise it picks any variant.
		if (aClip.options.random)
		{
			if (Time.time - aClip.options.lastPlay < aClip.options.trottle)
				return null;
			curClip = aClip.variants[UnityEngine.Random.Range(0, aClip.variants.Length)];
		}
		else
		{
			// Sequential example: with 3 variants, calls close together play variants 0, 1 and 2,
			// and the next call wraps to 0. A gap longer than delay also restarts at 0.
			if (aClip.options.lastIndex >= aClip.variants.Length ||
				Time.time - aClip.options.lastPlay > aClip.options.delay)
				aClip.options.lastIndex = 0;

			curClip = aClip.variants[aClip.options.lastIndex];

			aClip.options.lastIndex++;
		}

		aClip.options.lastPlay = Time.time;
		return curClip;
	}
}

class SoundEntity
{
    public SoundEntity()
    {
    }

    private AudioSource audioSource;
    private bool ready = true;
    
    public float Length
    {
        get { return audioSource.clip.length; }
    }

    public float Volume
    {
        get { return audioSource.volume; }
        set { audioSource.volume = value; }
    }

    public void SetSource(AudioSource source)
    {
        audioSource = source;
		// These distances act only when Play sets spatialBlend to 1 for a given position.
		audioSource.maxDistance = 20;
		audioSource.minDistance = 15;
		audioSource.rolloffMode = AudioRolloffMode.Linear;
    }

    public bool IsReady()
    {
        return ready;
    }
    
    public void Play(AudioClip clip, float volume, Vector3? pos, bool oneShoot)
    {
        if (pos != null)
        {
            audioSource.transform.position = pos.Value;
            audioSource.spatialBlend = 1.0f;
        }
        else
        {
            audioSource.spatialBlend = 0.0f;
        }

        audioSource.loop = !oneShoot;
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.Play();

        // The entry stays busy until Stop is called on it.
        ready = false;
    }
    
	public void Stop()
    {
        // The entry is marked free even when its AudioSource is gone.
        ready = true;
		if (audioSource != null) {
			audioSource.Stop();
		}
    }
}

class SoundManagerHelper: MonoBehaviour
{
	public void PlayFade(SoundEntity se, float fadeTime = 1.0f)
	{
		float startVolume = se.Volume;
		float targetVolume = 0.0f;

		StartCoroutine(Fade(se, targetVolume, startVolume, fadeTime));
	}

	public void StopFade(SoundEntity se, float fadeTime = 1.0f)
	{
		float targetVolume = 0.0f;
		float startVolume = se.Volume;

		StartCoroutine(Fade(se, startVolume, targetVolume, fadeTime, true));
	}

    public void StopOneShoot(SoundEntity se)
    {
        StartCoroutine(StopOneShootTimer(se));
    }

	private IEnumerator Fade(SoundEntity se, float startVolume, float targetVolume, 
		float fadeTime, bool stop = false)
	{
		float t0 = Time.time;

		// The last lerp uses a ratio of at most 1, so the volume is set to the target after the
		// loop.
		while (Time.time - t0 <= fadeTime)
		{
			se.Volume = Mathf.Lerp(startVolume, targetVolume, (Time.time - t0) / fadeTime);
			yield return null;
		}
		se.Volume = targetVolume;

		if (stop)
			se.Stop ();
	}

    private IEnumerator StopOneShootTimer(SoundEntity se)
    {
        float len = se.Length;
        yield return new WaitForSeconds(len);
        // Stops the entry only if its clip length is unchanged; if the entry meanwhile plays a
        // clip of a different length, that clip is left running.
        if (se.Length == len)
            se.Stop();
    }
}
