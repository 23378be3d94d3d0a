/*
 * Plays the tutorial's voice and sound cues from public methods, which can be called from
 * animation events or UI. The button-wave sound is the only looped one, and its handle is kept so
 * it can be stopped.
 */
using UnityEngine;

public class TutorSoundReciever : MonoBehaviour {

    /// <summary>
    /// Null while no wave loop is playing; otherwise holds the handle returned by
    /// SoundManager.PlayLooped.
    /// </summary>
    private int? buttonWaveSoundLink;

	public void ButtonWave () {
        buttonWaveSoundLink = SoundManager.PlayLooped("tutorButtonWave", null, false);
	}

    public void StopButtonWave() {
        if(buttonWaveSoundLink != null) {
            SoundManager.Stop(buttonWaveSoundLink);
        }
        // Cleared in either case, so calling stop again does nothing.
        buttonWaveSoundLink = null;
    }

    public void BuyNewKnives() {
        SoundManager.Play("tutorBuyNewKnives");
    }

    public void TryNextModes() {
        SoundManager.Play("tutorTryNextModes");
    }

    public void CollectCombo() {
        SoundManager.Play("tutorCollectCombo");
    }

    public void ShopFirst() {
        SoundManager.Play("tutorShopFirst");
    }

    public void ShopSecond() {
        SoundManager.Play("tutorShopSecond");
    }

    public void ShopThird() {
        SoundManager.Play("tutorShopThird");
    }

    public void Swipe() {
        SoundManager.Play("tutorSwipe");
    }

    public void Tap() {
        SoundManager.Play("tutorTap");
    }
}
