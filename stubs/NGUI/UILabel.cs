// Stand-in for NGUI's UILabel: a text widget keeping the text, font size, effect and colours set on it.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
    public enum Crispness { Never, OnDesktop, Always }

    [HideInInspector] [SerializeField] protected string mText = "";
    [HideInInspector] [SerializeField] protected int mFontSize = 16;
    [HideInInspector] [SerializeField] protected Effect mEffectStyle = Effect.None;
    [HideInInspector] [SerializeField] protected Color mEffectColor = Color.black;
    [HideInInspector] [SerializeField] protected Vector2 mEffectDistance = Vector2.one;
    [HideInInspector] [SerializeField] protected Overflow mOverflow = Overflow.ShrinkContent;
    [HideInInspector] [SerializeField] protected bool mEncoding = true;
    [HideInInspector] [SerializeField] protected int mMaxLineCount = 0;

    public string text { get { return mText; } set { mText = value ?? ""; MarkAsChanged(); } }
    public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Clamp(value, 0, 256); } }
    public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
    public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
    public Vector2 effectDistance { get { return mEffectDistance; } set { mEffectDistance = value; } }
    public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; } }
    public bool supportEncoding { get { return mEncoding; } set { mEncoding = value; } }
    public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = value; } }
    public Font trueTypeFont { get; set; }
}
