// Stand-in for NGUI's UIPanel: the container that draws the widgets below it; keeps its alpha, depth,
// sorting order and clipping.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

    public static List<UIPanel> list = new List<UIPanel>();

    [HideInInspector] [SerializeField] float mAlpha = 1f;
    [HideInInspector] [SerializeField] int mDepth = 0;
    [HideInInspector] [SerializeField] int mSortingOrder = 0;
    [HideInInspector] [SerializeField] Clipping mClipping = Clipping.None;
    [HideInInspector] [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [HideInInspector] [SerializeField] Vector2 mClipOffset = Vector2.zero;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }
    public Clipping clipping { get { return mClipping; } set { mClipping = value; } }
    public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
    public Vector4 finalClipRegion { get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); } }
    public int widgetCount { get { return GetComponentsInChildren<UIWidget>().Length; } }

    void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    void OnDisable() { list.Remove(this); }

    public void Refresh() { }
}
