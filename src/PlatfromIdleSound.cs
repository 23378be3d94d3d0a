/*
 * Each time the object is enabled, turns its AudioSource on or off to match the sound flag in the
 * game manager's player data.
 */
using UnityEngine;
using Scripts.Utilities;

public class PlatfromIdleSound : MonoBehaviour
{
    private AudioSource aSource;
    private GameManager gameManager;

    private void Awake()
    {
        aSource = GetComponent<AudioSource>();
        gameManager = ServiceProvider.GameManager;
    }

    private void OnEnable()
    {
        // Read only here, so a change of setting while the object is active applies from its next
        // enable.
        aSource.enabled = gameManager.playerDataU1.sound;
    }
}
