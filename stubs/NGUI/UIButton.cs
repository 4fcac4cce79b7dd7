// Stand-in for NGUI's UIButton: a clickable widget whose onClick delegates run when it is clicked
// (UICamera sends OnClick), unless it is disabled; keeps its normal sprite name.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    [System.NonSerialized] bool mEnabled = true;
    [System.NonSerialized] string mNormalSprite;

    public override bool isEnabled
    {
        get { return enabled && mEnabled; }
        set
        {
            if (mEnabled == value && (mState == State.Disabled) != value) return;
            mEnabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    /// <summary>The sprite name of the target sprite in the normal state.</summary>
    public string normalSprite
    {
        get { if (mNormalSprite == null) { UISprite s = Target<UISprite>(); mNormalSprite = s != null ? s.spriteName : null; } return mNormalSprite; }
        set
        {
            mNormalSprite = value;
            UISprite s = Target<UISprite>();
            if (s != null && mState == State.Normal) s.spriteName = value;
        }
    }

    T Target<T>() where T : Component
    {
        GameObject go = tweenTarget != null ? tweenTarget : gameObject;
        return go.GetComponent<T>();
    }

    public override void SetState(State state, bool instant)
    {
        base.SetState(state, instant);
        UISprite s = Target<UISprite>();
        if (s == null) return;
        string normal = normalSprite;
        if (state == State.Normal && normal != null) s.spriteName = normal;
    }

    /// <summary>Runs the onClick delegates, as a click on the button does.</summary>
    protected virtual void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = null; }
    }
}
