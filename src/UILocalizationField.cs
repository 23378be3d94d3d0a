/*
 * Keeps a UI Text showing the localized string for stringID in the font for the current language.
 * Start caches the component, subscribes to language changes, and localizes once with the font for
 * the player's stored language. OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILocalizationField : MonoBehaviour
{
    Text mText;
    public string stringID;
    string value;

    public void Localize(Font font)
    {
        GetValue(stringID);
        mText.text = value;
        // The font comes from the event argument, so switching to a language that uses the
        // additional font swaps it here.
        mText.font = font;
    }
    public string GetValue(string stringID)
    {
        if (string.IsNullOrEmpty(stringID))
        {
            return string.Empty;
        }
        else
        {
            this.stringID = stringID;
            // The manager returns the key itself when no row matches.
            value = Scripts.Utilities.Singleton<LocalizationManager>.Instance.GetTextByKey(stringID);

            return value;
        }
    }

    private void Start()
    {
        mText = GetComponent<Text>();

        LocalizationManager.onChangeLanguage += Localize;

        // The font of the language in use, which the player data holds.
        Localize(Scripts.Utilities.Singleton<LocalizationManager>.Instance.GetFont(ServiceProvider.GameManager.playerData.language));
    }

    private void OnDestroy()
    {
        LocalizationManager.onChangeLanguage -= Localize;
    }

}
