using UnityEngine;

/// <summary>
/// One language in the language selector: shows the language's own name, highlights when chosen and tells the
/// selector when it is clicked.
/// </summary>
public class LanguageSelectorItem : MonoBehaviour
{
    public UILabel label_languageName;
    public GameObject selectionHighlight;

    public string LanguageCode { get; private set; }

    public void SetInfo(string languageName)
    {
        label_languageName.text = languageName;
        string code;
        LanguageCode = LanguageManager.LocalizedLanguageNameToCode.TryGetValue(languageName, out code) ? code : languageName;
    }

    public void ShowSelectionHighlight()
    {
        if (selectionHighlight != null)
        {
            selectionHighlight.SetActive(true);
        }
    }

    public void HideSelectionHighlight()
    {
        if (selectionHighlight != null)
        {
            selectionHighlight.SetActive(false);
        }
    }

    // NGUI click
    private void OnClick()
    {
        Modal_LanguageSelector selector = GetComponentInParent<Modal_LanguageSelector>();
        if (selector != null)
        {
            selector.Event_LanguageSelected(this);
        }
    }
}
