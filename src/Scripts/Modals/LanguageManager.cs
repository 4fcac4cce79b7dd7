using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

/// <summary>
/// The game's language: chosen by the player (kept in PlayerPrefs), else the device's language when the game has it,
/// else English. Languages are listed by their own names ("Deutsch", "Français", ...) in the language selector.
/// </summary>
public static class LanguageManager
{
    const string k_prefsKey = "LanguageManager_LanguageCode";
    const string k_englishCode = "en";

    /// <summary>Each language's name in that language, for the codes the game ships.</summary>
    static readonly Dictionary<string, string> s_nativeNames = new Dictionary<string, string>
    {
        { "en", "English" }, { "de", "Deutsch" }, { "fr", "Français" }, { "es", "Español" }, { "it", "Italiano" },
        { "pt", "Português" }, { "pt-BR", "Português (Brasil)" }, { "ru", "Русский" }, { "tr", "Türkçe" },
        { "ja", "日本語" }, { "ko", "한국어" }, { "zh", "中文" }, { "zh-CN", "简体中文" }, { "zh-TW", "繁體中文" },
        { "nl", "Nederlands" }, { "pl", "Polski" }, { "sv", "Svenska" }
    };

    public static Dictionary<string, string> LocalizedLanguageNameToCode { get; private set; } = new Dictionary<string, string>();

    public static string CurrentLangaugeCode { get { return LocalizationManager.CurrentLanguageCode; } }

    public static void Initialize()
    {
        LocalizedLanguageNameToCode = new Dictionary<string, string>();
        List<string> languages = LocalizationManager.GetAllLanguages();
        List<string> codes = LocalizationManager.GetAllLanguagesCode();
        for (int i = 0; i < languages.Count && i < codes.Count; i++)
        {
            LocalizedLanguageNameToCode[GetNativeName(codes[i], languages[i])] = codes[i];
        }

        string code = PlayerPrefs.GetString(k_prefsKey, string.Empty);
        if (string.IsNullOrEmpty(code) || !codes.Contains(code))
        {
            string systemCode = LocalizationManager.GetLanguageCode(Application.systemLanguage.ToString());
            code = !string.IsNullOrEmpty(systemCode) ? systemCode : k_englishCode;
        }
        if (codes.Contains(code))
        {
            LocalizationManager.CurrentLanguageCode = code;
        }
    }

    /// <summary>The player picked a language, by its own name (or by the localization table's name for it).</summary>
    public static void PlayerSelectedNewLanguage(string languageName)
    {
        string code;
        if (!LocalizedLanguageNameToCode.TryGetValue(languageName ?? string.Empty, out code))
        {
            code = LocalizationManager.GetLanguageCode(languageName);
        }
        if (string.IsNullOrEmpty(code))
        {
            Debug.LogWarning("[LanguageManager] unknown language selected: " + languageName);
            return;
        }
        PlayerPrefs.SetString(k_prefsKey, code);
        PlayerPrefs.Save();
        LocalizationManager.CurrentLanguageCode = code;
    }

    public static string GetCurrentLanguageName()
    {
        return GetNativeName(LocalizationManager.CurrentLanguageCode, LocalizationManager.CurrentLanguage);
    }

    /// <summary>A term's English text, whatever the current language (the data sheets key their chains by English name).</summary>
    public static string GetEnglish(string term)
    {
        string current = LocalizationManager.CurrentLanguageCode;
        if (current == k_englishCode || !LocalizationManager.GetAllLanguagesCode().Contains(k_englishCode))
        {
            return LocalizationManager.GetTranslation(term);
        }
        LocalizationManager.CurrentLanguageCode = k_englishCode;
        string english = LocalizationManager.GetTranslation(term);
        LocalizationManager.CurrentLanguageCode = current;
        return english;
    }

    static string GetNativeName(string code, string fallbackName)
    {
        string name;
        return code != null && s_nativeNames.TryGetValue(code, out name) ? name : fallbackName;
    }
}
