/*
 * Switches the ice particle object on while this component is enabled and off when disabled,
 * skipping it when the reference reads as null.
 */
using UnityEngine;

public class IceaxeControl : MonoBehaviour {
    [SerializeField] GameObject particlesIceGo;
    GameManager gameManager;
    bool run;

    void Awake () {
        gameManager = ServiceProvider.GameManager;
        run = false;
    }

    void OnEnable () {
        particlesIceGo.SetActive (true);
    }

    void OnDisable () {
        if(particlesIceGo != null) {
            particlesIceGo.SetActive (false);
        }
    }
}
