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

        // cur points to the toggle that is on while the saved one is switched on, so the old
        // toggle is uncoloured; uncheck is set only after this restore.
        if (cur != null)
        {
            Toggle saved = cur;
            if (toggleGroup.AnyTogglesOn())
                cur = toggleGroup.ActiveToggles().FirstOrDefault();
            saved.isOn = true;
        }
        uncheck = true;
    }

    void OnValueChanged(bool value)
    {
        if (value)
        {
            if (toggleGroup.AnyTogglesOn())
                cur = toggleGroup.ActiveToggles().FirstOrDefault();

            cur.GetComponentInChildren<Text>().color = checkColor;
            gameManager.SetLanguage(cur.name);
            // uncheck is set at the end of Awake, so the initial restore never calls ButtonSettings.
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
        }
    }
}
