/*
 * Drives a golden rush animation: SetGoldenRush fires its "enter" trigger, and every game mode
 * switch event fires "reset".
 */
using UnityEngine;

public class GoldenRushControl : MonoBehaviour {

	Animator anim;


	// Use this for initialization
	void Awake () {
		anim = GetComponent<Animator>();
		EventManager.onSwitchMode += OnSwitchMode;
	}

	void OnDestroy () {
		EventManager.onSwitchMode -= OnSwitchMode;
	}
	
	void OnSwitchMode (GameMode mode) {
		anim.SetTrigger("reset");
	}

	public void SetGoldenRush() {
		anim.SetTrigger("enter");
	}
}
