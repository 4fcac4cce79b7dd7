// Stand-in for NGUI's UIWidget: a rectangle drawn by the UI, keeping its colour, alpha, size, depth and pivot.
using System;
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [HideInInspector] [SerializeField] protected Color mColor = Color.white;
    [HideInInspector] [SerializeField] protected Pivot mPivot = Pivot.Center;
    [HideInInspector] [SerializeField] protected int mWidth = 100;
    [HideInInspector] [SerializeField] protected int mHeight = 100;
    [HideInInspector] [SerializeField] protected int mDepth = 0;

    public Color color { get { return mColor; } set { if (mColor != value) { mColor = value; MarkAsChanged(); } } }
    public override float alpha { get { return mColor.a; } set { if (mColor.a != value) { mColor.a = value; MarkAsChanged(); } } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
    public virtual int width { get { return mWidth; } set { mWidth = Math.Max(0, value); MarkAsChanged(); } }
    public virtual int height { get { return mHeight; } set { mHeight = Math.Max(0, value); MarkAsChanged(); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public virtual Texture mainTexture { get; set; }

    /// <summary>Offset of the pivot within the rectangle, 0..1 on each axis.</summary>
    public Vector2 pivotOffset
    {
        get
        {
            int i = (int)mPivot;
            return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
        }
    }

    public virtual void MarkAsChanged() { }
    public void SetDimensions(int w, int h) { width = w; height = h; }

    /// <summary>Sizes the BoxCollider on the widget, if any, to the widget's rectangle.</summary>
    public void ResizeCollider() { NGUITools.UpdateWidgetCollider(gameObject); }

    /// <summary>Corners of the rectangle in local space: bottom-left, top-left, top-right, bottom-right.</summary>
    public virtual Vector3[] localCorners
    {
        get
        {
            Vector2 po = pivotOffset;
            float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
            return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
        }
    }

    /// <summary>Places the sides where the anchors say (in the parent's space) and sets width, height and position.</summary>
    protected override void OnAnchor()
    {
        Transform parent = transform.parent;
        float l = Side(leftAnchor, true, parent), r = Side(rightAnchor, true, parent);
        float b = Side(bottomAnchor, false, parent), t = Side(topAnchor, false, parent);
        Vector3 lp = transform.localPosition;
        Vector3[] c = localCorners;
        if (leftAnchor.target == null) l = lp.x + c[0].x;
        if (rightAnchor.target == null) r = lp.x + c[2].x;
        if (bottomAnchor.target == null) b = lp.y + c[0].y;
        if (topAnchor.target == null) t = lp.y + c[2].y;
        mWidth = Mathf.Max(0, Mathf.RoundToInt(r - l));
        mHeight = Mathf.Max(0, Mathf.RoundToInt(t - b));
        Vector2 po = pivotOffset;
        transform.localPosition = new Vector3(Mathf.Lerp(l, r, po.x), Mathf.Lerp(b, t, po.y), lp.z);
        MarkAsChanged();
    }

    static float Side(AnchorPoint a, bool horizontal, Transform parent)
    {
        if (a.target == null) return 0f;
        Vector4 sides = TargetSides(a.target);
        Vector3 from = new Vector3(sides.x, sides.y);
        Vector3 to = horizontal ? new Vector3(sides.z, sides.y) : new Vector3(sides.x, sides.w);
        Vector3 world = Vector3.LerpUnclamped(from, to, a.relative);
        Vector3 local = parent != null ? parent.InverseTransformPoint(world) : world;
        return (horizontal ? local.x : local.y) + a.absolute;
    }

    public virtual Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            for (int i = 0; i < 4; i++) c[i] = transform.TransformPoint(c[i]);
            return c;
        }
    }
}
