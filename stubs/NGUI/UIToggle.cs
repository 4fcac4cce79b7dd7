// Stand-in for NGUI's UIToggle: an on/off check box, one of a group when group is set; runs onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    public static List<UIToggle> list = new List<UIToggle>();
    public static UIToggle current;

    public int group = 0;
    public UIWidget activeSprite;
    public bool startsActive = false;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [System.NonSerialized] bool mIsActive;
    [System.NonSerialized] bool mStarted;

    public bool value { get { return mStarted ? mIsActive : startsActive; } set { if (!mStarted) startsActive = value; else Set(value, true); } }

    void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    void OnDisable() { list.Remove(this); }

    void Start()
    {
        if (mStarted) return;
        mStarted = true;
        mIsActive = !startsActive;
        Set(startsActive, false);
    }

    /// <summary>Sets the state; turns the others of its group off when turned on; runs onChange if notify.</summary>
    public void Set(bool state, bool notify = true)
    {
        if (!mStarted) { mStarted = true; mIsActive = !state; }
        if (mIsActive == state) return;
        mIsActive = state;
        if (state && group != 0)
            foreach (UIToggle t in list.ToArray())
                if (t != this && t.group == group && t.mIsActive) t.Set(false, notify);
        if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
        if (notify && current == null)
        {
            UIToggle tog = current;
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = tog; }
        }
    }

    void OnClick() { if (enabled) value = !value; }
}
