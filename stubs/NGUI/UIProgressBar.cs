// Stand-in for NGUI's UIProgressBar: keeps a value between 0 and 1, shows it as the fill of its foreground
// sprite and runs its onChange delegates (with UIProgressBar.current set) when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;

    [HideInInspector] [SerializeField] protected UIWidget mFG;
    [HideInInspector] [SerializeField] protected float mValue = 1f;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v) return;
            mValue = v;
            ForceUpdate();
            if (current == null && EventDelegate.IsValid(onChange))
            {
                current = this;
                try { EventDelegate.Execute(onChange); }
                finally { current = null; }
            }
        }
    }

    /// <summary>Shows the value on the foreground: the fill amount of a sprite.</summary>
    public virtual void ForceUpdate()
    {
        if (mFG is UIBasicSprite sprite) sprite.fillAmount = mValue;
    }
}
