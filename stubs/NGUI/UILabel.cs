// Stand-in for NGUI's UILabel: a text widget keeping the text, font size, effect and colours set on it.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }

    [HideInInspector] [SerializeField] protected string mText = "";
    [HideInInspector] [SerializeField] protected int mFontSize = 16;
    [HideInInspector] [SerializeField] protected Effect mEffectStyle = Effect.None;
    [HideInInspector] [SerializeField] protected Color mEffectColor = Color.black;

    public string text { get { return mText; } set { mText = value ?? ""; MarkAsChanged(); } }
    public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Clamp(value, 0, 256); } }
    public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
    public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
}
