// Stand-in for NGUI's UIInput: an editable text field; keeps its value (shown on its label), runs onChange
// when the value changes and onSubmit when submitted.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public enum InputType { Standard, AutoCorrect, Password }
    public enum Validation { None, Integer, Float, Alphanumeric, Username, Name, Filename }
    public enum KeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
    public enum OnReturnKey { Default, Submit, NewLine }

    public static UIInput current;
    public static UIInput selection;

    public UILabel label;
    public InputType inputType = InputType.Standard;
    public OnReturnKey onReturnKey = OnReturnKey.Default;
    public KeyboardType keyboardType = KeyboardType.Default;
    public Validation validation = Validation.None;
    public int characterLimit = 0;
    public string savedAs;
    public Color activeTextColor = Color.white;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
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
            if (!string.IsNullOrEmpty(savedAs)) PlayerPrefs.SetString(savedAs, v);
            UpdateLabel();
            ExecuteOnChange();
        }
    }

    public bool isSelected { get { return selection == this; } set { if (value) selection = this; else if (selection == this) selection = null; } }

    protected void ExecuteOnChange()
    {
        if (current != null || !EventDelegate.IsValid(onChange)) return;
        current = this;
        try { EventDelegate.Execute(onChange); }
        finally { current = null; }
    }

    /// <summary>Runs the onSubmit delegates, as pressing return in the field does.</summary>
    public void Submit()
    {
        if (current != null) return;
        current = this;
        try { EventDelegate.Execute(onSubmit); }
        finally { current = null; }
    }

    public void RemoveFocus() { isSelected = false; }

    public void UpdateLabel()
    {
        if (label == null) return;
        string shown = string.IsNullOrEmpty(mValue) ? mDefaultText : (inputType == InputType.Password ? new string('*', mValue.Length) : mValue);
        label.text = shown;
    }

    void Awake()
    {
        if (label == null) label = GetComponentInChildren<UILabel>();
        if (label != null && mValue == null) mDefaultText = label.text;
        if (!string.IsNullOrEmpty(savedAs) && PlayerPrefs.HasKey(savedAs)) mValue = PlayerPrefs.GetString(savedAs);
    }
}
