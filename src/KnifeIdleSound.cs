/*
 * Loops the sound named by key while the object is enabled, only if the player's sound setting is
 * on, and stops it on disable.
 */
using UnityEngine;

public class KnifeIdleSound : MonoBehaviour
{
    #region Variables

    [SerializeField]
    private string key;

    #endregion


    #region Privates

    GameManager gameManager;
    int? soundLink;

    #region MonoBehaviourPrivate

    private void Awake()
    {
        gameManager = ServiceProvider.GameManager;
    }

    private void OnEnable()
    {
        if(gameManager.playerDataU1.sound)
        {
            soundLink = SoundManager.PlayLooped(key);
        }
    }

    private void OnDisable()
    {
        if (soundLink != null)
        {
            SoundManager.Stop(soundLink);
        }

        // Clearing the handle means a later disable stops nothing it no longer owns.
        soundLink = null;
    }

    #endregion

    #endregion
}
