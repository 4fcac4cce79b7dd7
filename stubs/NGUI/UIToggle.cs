// Stand-in for NGUI's UIToggle: an on/off check box, one of a group when group is set; runs onChange
// when it changes (if asked to).
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    static readonly List<UIToggle> s_List = new List<UIToggle>();
    public static UIToggle current;

    public int group = 0;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [System.NonSerialized] bool mIsActive;

    public bool value { get { return mIsActive; } }

    void OnEnable() { if (!s_List.Contains(this)) s_List.Add(this); }
    void OnDisable() { s_List.Remove(this); }

    /// <summary>Sets the state; turning on turns the others of its group off; runs onChange if notify.</summary>
    public void Set(bool state, bool notify = true)
    {
        if (mIsActive == state) return;
        mIsActive = state;
        if (state && group != 0)
            foreach (UIToggle t in s_List.ToArray())
                if (t != this && t.group == group && t.mIsActive) t.Set(false, notify);
        if (notify && current == null)
        {
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = null; }
        }
    }

    void OnClick() { if (enabled) Set(!mIsActive); }
}
