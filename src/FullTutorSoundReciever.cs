/*
 * Stops the main theme whenever this object is enabled and restarts it when
 * EventManager.onFullTutorFinished is raised. Begin through Target each play one named tutorial
 * clip through SoundManager.
 */
using UnityEngine;

public class FullTutorSoundReciever : MonoBehaviour
{
    private SoundController soundController;
    private int? themeLink;

    private void Awake()
    {
        soundController = ServiceProvider.SoundController;

        // Subscribing in Awake rather than OnEnable keeps the handler active while the object is
        // disabled, until OnDestroy removes it.
        EventManager.onFullTutorFinished += StartMainTheme;
    }

    private void OnDestroy()
    {
        EventManager.onFullTutorFinished -= StartMainTheme;
    }

    private void OnEnable()
    {
        StopMainTheme();
    }
    
    private void StopMainTheme()
    {
        soundController.PlayMainTheme(false, false);
    }

    private void StartMainTheme()
    {
        SoundManager.Stop(themeLink, true);
        soundController.PlayMainTheme(true, true);
    }

    public void Begin()
    {
        SoundManager.Play("tutorBegin", null);
    }

    public void Cloud()
    {
        SoundManager.Play("tutorCloud", null);
    }

    public void Coins()
    {
        SoundManager.Play("tutorCoins", null);
    }

    public void Knife()
    {
        SoundManager.Play("tutorKnife", null);
    }

    public void Pencil()
    {
        SoundManager.Play("tutorPencil", null);
    }

    public void Slide()
    {
        SoundManager.Play("tutorSlide", null);
    }

    public void Target()
    {
        SoundManager.Play("tutorTarget", null);
    }

    public void Theme()
    {
    }
}
