/*
 * Plays the sound named by key on every knife thrust and every target hit, but only while the
 * player's music setting is on.
 */
using UnityEngine;

public class NationalKnivesSong : MonoBehaviour {
    [SerializeField] string key;
    GameManager gameManager;

    void Start () {
        gameManager = ServiceProvider.GameManager;
    }

    void OnEnable () {
        EventManager.onKnifeThrusted += OnKnifeThrusted;
        EventManager.onKnifeTarget += OnKnifeTarget;
    }

    void OnDisable () {
        EventManager.onKnifeThrusted -= OnKnifeThrusted;
        EventManager.onKnifeTarget -= OnKnifeTarget;
    }

    void OnKnifeTarget (ref int points) {
        PlaySound ();
    }

    void OnKnifeThrusted (Vector3 pos, bool newThrust) {
        PlaySound ();
    }

    void PlaySound () {
        // The music flag is read at each event, so changing the setting takes effect on the next
        // thrust or hit.
        if (gameManager.playerDataU1.music) {
            SoundManager.Play (key);
        }
    }
}
