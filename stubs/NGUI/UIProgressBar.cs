// Stand-in for NGUI's UIProgressBar: keeps a value between 0 and 1 (in steps if set), shows it as the fill of
// its foreground widget and runs its onChange delegates when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

    public static UIProgressBar current;

    [HideInInspector] [SerializeField] protected UIWidget mFG;
    [HideInInspector] [SerializeField] protected UIWidget mBG;
    [HideInInspector] [SerializeField] protected UIWidget mThumb;
    [HideInInspector] [SerializeField] protected float mValue = 1f;
    [HideInInspector] [SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;

    public int numberOfSteps = 0;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    public UIWidget foregroundWidget { get { return mFG; } set { mFG = value; ForceUpdate(); } }
    public UIWidget backgroundWidget { get { return mBG; } set { mBG = value; } }
    public UIWidget thumb { get { return mThumb; } set { mThumb = value; } }
    public FillDirection fillDirection { get { return mFill; } set { mFill = value; } }

    public float value
    {
        get { return numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue; }
        set
        {
            float before = this.value;
            mValue = Mathf.Clamp01(value);
            if (before == this.value) return;
            ForceUpdate();
            if (current == null && EventDelegate.IsValid(onChange))
            {
                current = this;
                try { EventDelegate.Execute(onChange); }
                finally { current = null; }
            }
        }
    }

    public float alpha
    {
        get { return mFG != null ? mFG.alpha : mBG != null ? mBG.alpha : 1f; }
        set { if (mFG != null) mFG.alpha = value; if (mBG != null) mBG.alpha = value; if (mThumb != null) mThumb.alpha = value; }
    }

    /// <summary>Shows the value on the foreground: the fill amount of a filled sprite.</summary>
    public virtual void ForceUpdate()
    {
        if (mFG is UIBasicSprite sprite) sprite.fillAmount = value;
    }
}
