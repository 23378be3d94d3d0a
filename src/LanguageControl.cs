using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Restores the saved language toggle and colours the checked and unchecked labels.
/// </summary>
public class LanguageControl : MonoBehaviour
{
    [SerializeField] Color32 checkColor;
    [SerializeField] Color32 uncheckColor;
    [SerializeField] ToggleGroup toggleGroup;

    Toggle cur;
    bool uncheck;
    GameManager gameManager;
    GuiManager guiManager;

    void Awake()
    {
        gameManager = ServiceProvider.GameManager;
        guiManager = ServiceProvider.GuiManager;

        string curLangName = gameManager.playerData.language;
        var toggles = toggleGroup.GetComponentsInChildren<Toggle>();

        foreach (Toggle toggle in toggles)
        {
            toggle.onValueChanged.AddListener(OnValueChanged);

            // Toggles are matched by GameObject name, so each toggle must be named with the
            // language key stored in playerData.
            if (toggle.name == curLangName)
                cur = toggle;
        }

        if (cur != null)
            cur.isOn = true;
    }

    void OnValueChanged(bool value)
    {
        if (value)
        {
            if (toggleGroup.AnyTogglesOn())
                cur = toggleGroup.ActiveToggles().FirstOrDefault();

            cur.GetComponentInChildren<Text>().color = checkColor;
            gameManager.SetLanguage(cur.name);
            // uncheck is set only after some toggle has been switched off, so the initial restore
            // in Awake never calls ButtonSettings.
            if (uncheck)
            {
                guiManager.ButtonSettings();
            }
        }
        else
        {
            // Runs before the newly checked toggle reports true, so cur still refers to the toggle
            // being switched off.
            cur.GetComponentInChildren<Text>().color = uncheckColor;
            uncheck = true;
        }
    }
}
