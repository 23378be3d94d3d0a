using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class LocalizationManager : Scripts.Utilities.Singleton<LocalizationManager>
{
    public delegate void OnChangeLanguage(Font font);

    /// <summary>
    /// Each key from the first CSV column maps to its whole row, so cell 0 is the key itself and
    /// language columns start at 1.
    /// </summary>
    private static Dictionary<string, string[]> m_data = new Dictionary<string, string[]>();
    private static int currentLanguageIndex = 0;

    [SerializeField]
    Font standartFont;

    [SerializeField]
    Font additionalFont;

    [SerializeField]
    TMP_FontAsset standartFontAsset;

    [SerializeField]
    TMP_FontAsset additionalFontAsset;

    /// <summary>
    /// Событие вызваемое после смены текущего языка.
    /// </summary>
    public static event OnChangeLanguage onChangeLanguage;

    /// <summary>
    /// Загружает Csv и вносит данные в словарь
    /// </summary>
    /// <param name="asset">Csv-файл локализации</param>
    public static void LoadFromCSV(TextAsset asset)
    {
        Debug.Log(asset.text);
        // Rows are added with Dictionary.Add, so a repeated key in the first column throws while
        // loading.
        m_data.Clear();
        fgCSVReader.LoadFromString(asset.text, LineReader);

        LocalizationData localizationData = Resources.Load<LocalizationData>("Localization/LocalizationData");

        // The asset keeps this same dictionary instance, and Init later reads it back from the
        // asset.
        localizationData._myDictionary = m_data;
    }

    /// <summary>
    /// Метод, который выполняется, при считывании строки из csv.
    /// Добавляет строку в словарь.
    /// </summary>
    /// <param name="line_index">Line index</param>
    /// <param name="line">Line</param>
    private static void LineReader(int line_index, List<string> line)
    {
        m_data.Add(line[0], line.ToArray());
    }

    public static void Init()
    {
        LocalizationData localizationData = Resources.Load<LocalizationData>("Localization/LocalizationData");

        // Must run before any lookup; until then m_data is whatever LoadFromCSV last built.
        m_data = localizationData._myDictionary;
    }

    /// <summary>
    /// Задает текущий язык
    /// </summary>
    /// <param name="langKey">Код языка, для которого выполняется локализация</param>
    public void SetLanguage(string langKey)
    {
        string[] languageCodes;
        // The row keyed "KEY" lists the language codes by column; column 0 is skipped because it
        // holds the key. An unknown code leaves the index unchanged.
        bool result = m_data.TryGetValue("KEY", out languageCodes);

        if (result)
        {
            for (int i = 1; i < languageCodes.Length; i++)
            {
                string languageCode = languageCodes[i];

                if (languageCode == langKey)
                {
                    currentLanguageIndex = i;

                    break;
                }
            }
        }

        // The font event fires even when langKey was not found in the "KEY" row.
        Font font = GetFont(langKey);

        if (onChangeLanguage != null)
        {
            onChangeLanguage(font);
        }
    }

    /// <summary>
    /// Возвращает значение по ключу
    /// </summary>
    /// <param name="key">ключ значения</param>
    /// <returns>значение для объекта с указанным ключом</returns>
    public string GetTextByKey(string key)
    {
        string[] row;
        bool result = m_data.TryGetValue(key, out row);


        if (result)
        {
            // Index 0 returns the key itself. Every row needs a cell for the current language
            // column, or this throws.
            return row[currentLanguageIndex];
        }

        // A missing key is shown as the key text itself.
        return key;
    }

    /// <summary>
    /// Возвращает шрифт для ключа языка
    /// </summary>
    /// <param name="langKey">Код языка, для которого выполняется локализация</param>
    /// <returns>шрифт под необходимый язык</returns>
    public Font GetFont(string langKey)
    {
        // Only the listed languages switch to additionalFont; any other code, including an unknown
        // one, gets standartFont.
        Font font = standartFont;

        switch (langKey)
        {
            case "ChineseSimplified":
            case "ChineseTraditional":
            case "Japanese":
            case "Korean":
            case "Arabic":
            case "Hindi":
                font = additionalFont;
                break;
        }

        return font;
    }
}
