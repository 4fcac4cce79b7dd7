// Stand-in for NGUI's UIInput: an editable text field; keeps its value (at most characterLimit characters),
// shows it (or the default text when empty) on its label and runs onChange when the value changes.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public static UIInput current;

    public UILabel label;
    public int characterLimit = 0;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [System.NonSerialized] protected string mValue;
    [System.NonSerialized] protected string mDefaultText = "";

    public string defaultText { get { return mDefaultText; } set { mDefaultText = value ?? ""; UpdateLabel(); } }

    public string value
    {
        get { return mValue ?? ""; }
        set
        {
            string v = value ?? "";
            if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
            if (mValue == v) return;
            mValue = v;
            UpdateLabel();
            if (current != null || !EventDelegate.IsValid(onChange)) return;
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = null; }
        }
    }

    public void UpdateLabel()
    {
        if (label != null) label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
    }

    void Awake()
    {
        if (label == null) label = GetComponentInChildren<UILabel>();
        if (label != null && mValue == null) mDefaultText = label.text;
    }
}
