/*
 * Plays one of two clips on request, and stays silent when the player's sound setting disabled the
 * audio source at enable time.
 */
using UnityEngine;

public class EndlessClockControl : MonoBehaviour
{
	[SerializeField] private AudioClip sound1;
	[SerializeField] private AudioClip sound2;

	private AudioSource aSource;
	private GameManager gameManager;

	private void Awake()
	{
		aSource = GetComponent<AudioSource>();
		gameManager = ServiceProvider.GameManager;
	}

	private void OnEnable()
	{
		aSource.enabled = gameManager.playerDataU1.sound;
	}

	public void Sound(int index)
	{
		if (!aSource.enabled) return;
		
		var clip = sound1;
		// Index 2 picks the second clip, and every other value falls back to the first.
		if (index == 2)
		{
			clip = sound2;
		}

		aSource.PlayOneShot(clip);
	}
}
