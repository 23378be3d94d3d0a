/*
 * Handles a mode-update panel: closing plays its exit animation and removes the screen fade, and
 * starting the new mode also starts play and switches to this panel's mode.
 */
using UnityEngine;

public class UpdateControl : MonoBehaviour {
    [SerializeField]
    private int modeIndex = 0;

    private Animator animator = null;
    private GuiManager guiManager = null;

    private void Awake() {
        animator = GetComponent<Animator>();
        // The GuiManager must be on this object's grandparent.
        guiManager = transform.parent.parent.GetComponent<GuiManager>();
    }

    public void Close() {
        animator.SetTrigger("exit");
        guiManager.FadeScreen(false);
    }

    public void StartNewMode() {
        // The panel is closed before play starts and the mode is switched to modeIndex.
        Close();
        guiManager.ButtonPlay();
        guiManager.ButtonSwitchMode(modeIndex);
    }
}
