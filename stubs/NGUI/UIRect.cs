// Stand-in for NGUI's UIRect: the base of widgets and panels, with the alpha they show and the anchors that
// tie their sides to another object's sides (relative 0..1 along the target, plus pixels).
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative = 0f;
        public int absolute = 0;

        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }

        public void Set(float relative, float absolute) { this.relative = relative; this.absolute = Mathf.FloorToInt(absolute + 0.5f); }
        public void Set(Transform target, float relative, float absolute) { this.target = target; Set(relative, absolute); }
    }

    // Not copied by Instantiate here (each object starts with its own unset anchors).
    [NonSerialized] public AnchorPoint leftAnchor = new AnchorPoint();
    [NonSerialized] public AnchorPoint rightAnchor = new AnchorPoint(1f);
    [NonSerialized] public AnchorPoint bottomAnchor = new AnchorPoint();
    [NonSerialized] public AnchorPoint topAnchor = new AnchorPoint(1f);

    public abstract float alpha { get; set; }
    public bool isAnchored { get { return leftAnchor.target || rightAnchor.target || topAnchor.target || bottomAnchor.target; } }

    /// <summary>Forgets what was worked out from the anchor targets, so the next UpdateAnchors reads them again.</summary>
    public void ResetAnchors() { }

    /// <summary>Moves and sizes the rect so that its sides sit where its anchors say.</summary>
    public void UpdateAnchors() { if (isAnchored) OnAnchor(); }

    protected virtual void OnAnchor() { }

    /// <summary>The target's sides in world space (left, bottom, right, top): a widget's rectangle, else its position.</summary>
    protected static Vector4 TargetSides(Transform target)
    {
        UIWidget w = target != null ? target.GetComponent<UIWidget>() : null;
        if (w != null)
        {
            Vector3[] c = w.worldCorners;
            return new Vector4(c[0].x, c[0].y, c[2].x, c[2].y);
        }
        Vector3 p = target != null ? target.position : Vector3.zero;
        return new Vector4(p.x, p.y, p.x, p.y);
    }
}
