// Stand-in for NGUI's UIPanel: the container that draws the widgets below it; the files only look it up,
// so it keeps no more than its alpha.
using UnityEngine;

public class UIPanel : UIRect
{
    [HideInInspector] [SerializeField] float mAlpha = 1f;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
}
