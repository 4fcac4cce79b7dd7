using TMPro;
using UnityEngine;

/// <summary>
/// Holds the same text in two text objects, one with the default font and one with a font for the scripts the
/// default one lacks (CJK, Thai, Arabic...), and shows the one that can draw the text it was given.
/// </summary>
public class Localization_TextObjectToggler : MonoBehaviour
{
    public TextMeshPro DefaultText;
    public TextMeshPro AlternateText;

    private string m_text = string.Empty;

    /// <summary>Shows prefix + text + suffix.</summary>
    public void SetText(string text, string prefix, string suffix)
    {
        m_text = (prefix ?? string.Empty) + (text ?? string.Empty) + (suffix ?? string.Empty);
        bool useAlternate = AlternateText != null && NeedsAlternateFont(m_text);
        if (DefaultText != null)
        {
            DefaultText.text = m_text;
            DefaultText.gameObject.SetActive(!useAlternate);
        }
        if (AlternateText != null)
        {
            AlternateText.text = m_text;
            AlternateText.gameObject.SetActive(useAlternate);
        }
    }

    /// <summary>Shows the translation of the key (the key itself where there is none), formatted with the argument if any.</summary>
    public void SetText_ByLocKey(string locKey, string formatArgument, string prefix, string suffix)
    {
        string translated = I2.Loc.ScriptLocalization.Get(locKey);
        if (string.IsNullOrEmpty(translated))
        {
            translated = locKey;
        }
        if (!string.IsNullOrEmpty(formatArgument))
        {
            translated = string.Format(translated, formatArgument);
        }
        SetText(translated, prefix, suffix);
    }

    public string GetText()
    {
        return m_text;
    }

    public GameObject GetActiveTextGameObject()
    {
        if (AlternateText != null && AlternateText.gameObject.activeSelf)
        {
            return AlternateText.gameObject;
        }
        return DefaultText != null ? DefaultText.gameObject : null;
    }

    private static bool NeedsAlternateFont(string text)
    {
        foreach (char c in text)
        {
            // Latin, Greek and Cyrillic are in the default font; CJK, Hangul, Thai, Arabic and the like are not.
            if (c >= 0x0590 && !(c >= 0x2000 && c <= 0x206F))
            {
                return true;
            }
        }
        return false;
    }
}
