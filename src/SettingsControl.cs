/*
 * Settings panel that toggles four player preferences stored on playerDataU1 and keeps a toggle
 * animator in step with each one. OnEnable sets every animator to on or off from the saved flags,
 * then hides a fixed set of buttons by name. Each Switch method flips its flag, fires the
 * animator's "switch" trigger and plays a tap sound. The sound and music switches also apply the
 * new value to the audio system.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SettingsControl : MonoBehaviour
{
    [SerializeField]
    private Animator soundAnimator;
    [SerializeField]
    private Animator musicAnimator;
    [SerializeField]
    private Animator smileAnimator;
    [SerializeField]
    private Animator dragAnimator;
    private GameManager gameManager;
    private SoundController soundController;

    void Awake()
    {
        this.gameManager = ServiceProvider.GameManager;
        this.soundController = ServiceProvider.SoundController;
    }

    void OnEnable()
    {
        this.soundAnimator.SetTrigger((!this.gameManager.playerDataU1.sound) ? "off" : "on");
        this.musicAnimator.SetTrigger((!this.gameManager.playerDataU1.music) ? "off" : "on");
        this.dragAnimator.SetTrigger((!this.gameManager.playerDataU1.drag) ? "off" : "on");
        this.smileAnimator.SetTrigger((!this.gameManager.playerDataU1.smile) ? "off" : "on");

        // The list is cleared first so repeated enables don't add the names twice. GameObject.Find
        // only returns active objects, so names that are not found are simply skipped.
        hiddenButtonNames.Clear();
        hiddenButtonNames.Add("LanguageButton");
        hiddenButtonNames.Add("FAQ");
        hiddenButtonNames.Add("ConcentButton");
        hiddenButtonNames.Add("Mailto");
        for (int i = 0; i < hiddenButtonNames.Count; i++)
        {
            GameObject button = GameObject.Find(hiddenButtonNames[i]);
            if (button != null)
            {
                button.SetActive(false);
            }
        }
    }

    public void SwitchSound()
    {
        this.gameManager.playerDataU1.sound = !this.gameManager.playerDataU1.sound;
        this.soundAnimator.SetTrigger("switch");
        SoundManager.Sound = this.gameManager.playerDataU1.sound;
        // Passes true when sound has just been turned off.
        this.soundController.StopAmbientSounds(!this.gameManager.playerDataU1.sound);
        SoundManager.Play("guiToggle", null);
    }

    public void SwitchMusic()
    {
        this.gameManager.playerDataU1.music = !this.gameManager.playerDataU1.music;
        this.musicAnimator.SetTrigger("switch");
        this.soundController.PlayMainTheme(this.gameManager.playerDataU1.music, this.gameManager.playerDataU1.music);
        SoundManager.Play("guiToggle", null);
    }

    public void SwitchDrag()
    {
        this.gameManager.playerDataU1.drag = !this.gameManager.playerDataU1.drag;
        this.dragAnimator.SetTrigger("switch");
        SoundManager.Play("guiToggle", null);
    }

    public void SwitchSmile()
    {
        this.gameManager.playerDataU1.smile = !this.gameManager.playerDataU1.smile;
        this.smileAnimator.SetTrigger("switch");
        SoundManager.Play("guiToggle", null);
    }

    GameObject[] allObjects;

    public void Test()
    {
        allObjects = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];

        foreach (GameObject gameObject in allObjects)
        {
            gameObject.gameObject.SetActive(false);
        }
    }

    static readonly string UnityPlayerClass = "com.unity3d.player.UnityPlayer";

    /// <summary>
    /// Only works on an Android player. It calls the named Java method on the current activity with
    /// no arguments.
    /// </summary>
    public void CallAndroidActivity(string method)
    {
        AndroidJavaClass activityClass = new AndroidJavaClass(UnityPlayerClass);
        AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call(method);
    }
    
    List<string> hiddenButtonNames = new List<string>(); 
}
