// Stand-in for NGUI's UIBasicSprite: the base of the sprite widgets, keeping how they are drawn and filled.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
    public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    [HideInInspector] [SerializeField] protected Type mType = Type.Simple;
    [HideInInspector] [SerializeField] protected FillDirection mFillDirection = FillDirection.Radial360;
    [Range(0f, 1f)] [HideInInspector] [SerializeField] protected float mFillAmount = 1.0f;
    [HideInInspector] [SerializeField] protected bool mInvert = false;
    [HideInInspector] [SerializeField] protected Flip mFlip = Flip.Nothing;

    public virtual Type type { get { return mType; } set { mType = value; } }
    public FillDirection fillDirection { get { return mFillDirection; } set { mFillDirection = value; } }
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); MarkAsChanged(); } }
    public bool invert { get { return mInvert; } set { mInvert = value; } }
    public Flip flip { get { return mFlip; } set { mFlip = value; } }
}
