/*
 * Plays a looped theme while the promo video panel is shown and restores the main theme when it
 * hides. The looped sound's handle is kept in soundLink between OnEnable and OnDisable. Banners
 * are swapped off and back on at the same two points.
 */
using Scripts.Utilities;
using UnityEngine;

public class PromoVideoControl : MonoBehaviour
{
    GameManager gameManager;
    SoundController soundController;
    AdsManager adsManager;
    int? soundLink;

    void Awake()
    {
        gameManager = ServiceProvider.GameManager;
        soundController = ServiceProvider.SoundController;
        adsManager = ServiceProvider.AdsManager;
    }

    private void OnEnable()
    {
        // A held handle means the loop is already playing, so re-enabling never starts a second
        // one; with music and sound both off nothing is started.
        if (soundLink == null)
        {
            if (gameManager.playerDataU1.music || gameManager.playerDataU1.sound)
            {
                soundLink = SoundManager.PlayLooped("flippyFriendsTheme", null, false);
                soundController.PlayMainTheme(false, false);
            }
        }
        adsManager.SwapBanners(false);
    }

    private void OnDisable()
    {
        if (soundLink != null)
        {
            SoundManager.Stop(soundLink, false);
            soundLink = null;
            // If both settings were turned off meanwhile, the main theme is not started again.
            if (gameManager.playerDataU1.music || gameManager.playerDataU1.sound)
            {
                soundController.PlayMainTheme(true, true);
            }
        }
        adsManager.SwapBanners(true);
    }

    public void ButtonPlayNow()
    {
        Debug.LogError("JJJJJJJ");
        Application.OpenURL("https://itunes.apple.com/app/id1398800650");
        Singleton<FirebaseAnalyticsControl>.Instance.FlippyFriendsPromoVideoClick();
    }

    public void ButtonClose()
    {
        // Deactivating runs OnDisable, which stops the loop and restores the banners, before the
        // promo flag is cleared.
        gameObject.SetActive(false);
        gameManager.IsCrossPromoVideoActivated = false;
    }
}
