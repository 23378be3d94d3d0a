/*
 * Runs a tutorial slide animator over a faded screen while pausing the main tutorial animator;
 * MaySkip, called once the skip point is reached, shows the close control, and the next NextSlide
 * after that plays the exit and hands control back.
 */
using UnityEngine;

public class RaceTutorControl : MonoBehaviour
{
    [SerializeField] Animator animator;
    [SerializeField] Animator mainTutorAnimator;
    [SerializeField] GuiManager guiManager;
    [SerializeField] GameObject closeGo;
    bool second;
    bool maySkip;

    public void OnEnable()
    {
        guiManager.FadeScreen(true);
        second = true;
        maySkip = false;
        mainTutorAnimator.enabled = false;
        closeGo.SetActive(false);
    }

    public void NextSlide()
    {
        if (!second)
        {
            animator.SetTrigger("king");
            second = true;
        }
        else if (maySkip)
        {
            animator.SetTrigger("exit");
            guiManager.FadeScreen(false);
            mainTutorAnimator.enabled = true;
            // Cleared so further taps do nothing until MaySkip is called again.
            maySkip = false;
        }

    }

    public void MaySkip()
    {
        if (maySkip)
            return;

        maySkip = true;
        animator.SetTrigger("skip");
        closeGo.SetActive(true);
    }

    public void PlayTutorSound(string key)
    {
        SoundManager.Play(key);
    }
}
