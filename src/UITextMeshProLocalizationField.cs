/*
 * Keeps a TMP_Text showing the localized string for stringID and reloads it on each language
 * change. The font argument is not applied.
 */
using UnityEngine;
using TMPro;

public class UITextMeshProLocalizationField : MonoBehaviour
{
    TMP_Text mText;
    public string stringID;
    string value;

    public void Localize(Font font)
    {
        // With an empty stringID, value stays unchanged, which is null before any lookup.
        GetValue(stringID);
        mText.text = value;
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
            value = Scripts.Utilities.Singleton<LocalizationManager>.Instance.GetTextByKey(stringID);

            return value;
        }
    }

    private void Start()
    {
        mText = GetComponent<TMP_Text>();

        // Subscribes only after mText is cached, since Localize writes to it.
        LocalizationManager.onChangeLanguage += Localize;

        Localize(Scripts.Utilities.Singleton<LocalizationManager>.Instance.GetFont(stringID));
    }

    private void OnDestroy()
    {
        LocalizationManager.onChangeLanguage -= Localize;
    }

}
