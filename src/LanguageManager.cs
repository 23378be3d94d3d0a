/*
 * Picks the UI language. A language already saved in the player data is reapplied; otherwise one
 * is derived from the device language. Supported device languages are passed on by their enum
 * name, Portuguese and Spanish are refined by region code, and anything else falls back to
 * English. Every choice goes through SetLanguage, which applies it to LocalizationManager and
 * writes it back to the player data, so later runs reuse it instead of the device language.
 */
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
    GameManager gameManager;
    bool inited;

    /// <summary>
    /// Fetches the GameManager lazily and only once, so either CheckLanguage or SetLanguage can be
    /// the first call.
    /// </summary>
    void Init()
    {
        if (inited)
            return;

        gameManager = ServiceProvider.GameManager;
        inited = true;
    }

    //--------------------------------------------------------------------------
    public void CheckLanguage()
    {        
        Init();
        // LocalizationManager is initialised here, before SetLanguage reaches its Instance.
        LocalizationManager.Init();
        // An empty saved language means no choice has been stored yet.
        if (gameManager.playerData.language == string.Empty)
        {
            SystemLanguage deviceLanguage = Application.systemLanguage;

            switch (deviceLanguage)
            {
                case SystemLanguage.English:
                case SystemLanguage.French:
                case SystemLanguage.Italian:
                case SystemLanguage.Japanese:
                case SystemLanguage.Russian:
                case SystemLanguage.Korean:
                case SystemLanguage.German:
                case SystemLanguage.Belarusian:
                case SystemLanguage.Czech:
                case SystemLanguage.Dutch:
                case SystemLanguage.Greek:
                case SystemLanguage.Hungarian:
                case SystemLanguage.Indonesian:
                case SystemLanguage.Latvian:
                case SystemLanguage.Lithuanian:
                case SystemLanguage.Polish:
                case SystemLanguage.Slovak:
                case SystemLanguage.Turkish:
                case SystemLanguage.Ukrainian:
                case SystemLanguage.Vietnamese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    // The enum name becomes the language key, e.g.
                    // SystemLanguage.ChineseSimplified gives "ChineseSimplified".
                    SetLanguage(deviceLanguage.ToString());
                    break;

                case SystemLanguage.Portuguese:
                case SystemLanguage.Spanish:
                    // These two languages have regional variants, so the region code decides the
                    // key.
                    ClarifyLanguage(deviceLanguage);
                    break;
                default:
                    SetLanguage(SystemLanguage.English.ToString());
                    break;
            };
        }
        else
        {
            SetLanguage(gameManager.playerData.language);
        }
    }

    public void SetLanguage(string language)
    {
        Init();
        LocalizationManager.Instance.SetLanguage(language);
        // Persisting the key makes the next CheckLanguage take the saved-language branch.
        gameManager.playerData.language = language;
    }

    void ClarifyLanguage(SystemLanguage clarifyLanguage)
    {
        // Expected in language_REGION form, e.g. "pt_BR"; a null result skips the lookup.
        string languageCountry = PreciseLocale.GetLanguageID();
    
        string languageTitle = string.Empty;

        if (languageCountry != null)
        {
            switch (languageCountry)
            {
                case "pt_BR":
                    languageTitle = "PortugueseBrazilian";
                    break;
                case "pt_PT":
                    languageTitle = "Portuguese";
                    break;
                case "es_ES":
                    languageTitle = "Spanish";
                    break;
                case "es_AR": //лик. исп. (аргентина)
                case "es_BO": //лик. исп. (боливия)
                case "es_VE": //лик. исп. (венесуэла)
                case "es_GT": //лик. исп. (гватемала)
                case "es_HN": //лик. исп. (гондурас)
                case "es_DO": //лик. исп. (доминиканская республика)
                case "es_CO": //лик. исп. (колумбия)
                case "es_CR": //лик. исп. (коста-рика)
                case "es_MX": //лик. исп. (мексика)
                case "es_NI": //лик. исп. (никарагуа)
                case "es_PA": //лик. исп. (панама)
                case "es_PY": //лик. исп. (парагвай)
                case "es_PE": //лик. исп. (перу)
                case "es_PR": //лик. исп. (пуэрто-рико)
                case "es_UY": //лик. исп. (уругвай)
                case "es_CL": //лик. исп. (чили)
                case "es_EC": //лик. исп. (эквадор)
                case "es_CU": //лик. исп.(куба)
                case "es_US": //лик.исп.(сша)
                    languageTitle = "SpanishLatin";
                    break;
            }
        }
        // Region codes that are unmatched or missing fall back to the device language name, e.g.
        // "pt_AO" gives "Portuguese" and "es_GQ" gives "Spanish".
        if(languageTitle == string.Empty)
            languageTitle = clarifyLanguage.ToString();

        SetLanguage(languageTitle);
    }
}
