/*
 * Keeps a TextMesh showing the localized string for stringID. Start caches the component,
 * subscribes to language changes and localizes once, and each later change reloads the text.
 */
using UnityEngine;

public class TextMeshLocalizationField : MonoBehaviour
{
    TextMesh mText;
    public string stringID;
    string value;

    public void Localize(Font font)
    {
        // With an empty stringID, value stays as it was, which is null at first.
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
        mText = GetComponent<TextMesh>();

        LocalizationManager.onChangeLanguage += Localize;

        Localize(Scripts.Utilities.Singleton<LocalizationManager>.Instance.GetFont(stringID));
    }

    private void OnDestroy()
    {
        LocalizationManager.onChangeLanguage -= Localize;
    }
}
