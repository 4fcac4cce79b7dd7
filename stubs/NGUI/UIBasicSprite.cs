// Stand-in for NGUI's UIBasicSprite: the base of the sprite widgets, keeping how much of them is filled.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    [Range(0f, 1f)] [HideInInspector] [SerializeField] protected float mFillAmount = 1.0f;

    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); MarkAsChanged(); } }
}
