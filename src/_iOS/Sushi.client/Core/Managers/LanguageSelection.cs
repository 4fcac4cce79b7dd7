using UnityEngine;

/// <summary>
/// Attaching this script to a UIPopupList will allow you to select the language to use on the entire NGUI interface.
/// </summary>
[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
    UIPopupList mList;
    /// <summary>
    /// OnEnable runs before Start on the first enable. This flag keeps Refresh from running until
    /// Start has happened.
    /// </summary>
    bool mStarted = false;

    void Awake()
    {
        mList = GetComponent<UIPopupList>();
    }

    void Start()
    {
        mStarted = true;
        Refresh();
        // Reads UIPopupList.current, the list raising onChange, rather than mList.
        EventDelegate.Add(mList.onChange, delegate () { Localization.language = UIPopupList.current.value; });
    }

    void OnEnable() { if (mStarted) Refresh(); }

    /// <summary>
    /// Refresh the drop-down list contents.
    /// </summary>
    public void Refresh()
    {
        if (mList != null && Localization.knownLanguages != null)
        {
            // Cleared first so repeated refreshes don't duplicate entries.
            mList.Clear();
            for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
                mList.items.Add(Localization.knownLanguages[i]);
            // Set after the items are added so the selection matches an entry in the new list.
            mList.value = Localization.language;
        }
    }

    /// <summary>
    /// Localize the labels on the list, refreshing it when the language changes.
    /// </summary>
    void OnLocalize()
    {
        Refresh();
    }
}
