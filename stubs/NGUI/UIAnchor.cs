// Stand-in for NGUI's UIAnchor: keeps an object on a side of a container (its widget's rectangle, else its
// position) or, without a container, of the UI camera's view.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    public Camera uiCamera = null;
    public GameObject container = null;
    public Side side = Side.Center;
    public bool runOnlyOnce = true;
    public Vector2 relativeOffset = Vector2.zero;

    /// <summary>The side as a fraction of the rectangle, 0..1 on each axis.</summary>
    Vector2 SideFraction()
    {
        switch (side)
        {
            case Side.BottomLeft: return new Vector2(0f, 0f);
            case Side.Left: return new Vector2(0f, 0.5f);
            case Side.TopLeft: return new Vector2(0f, 1f);
            case Side.Top: return new Vector2(0.5f, 1f);
            case Side.TopRight: return new Vector2(1f, 1f);
            case Side.Right: return new Vector2(1f, 0.5f);
            case Side.BottomRight: return new Vector2(1f, 0f);
            case Side.Bottom: return new Vector2(0.5f, 0f);
            default: return new Vector2(0.5f, 0.5f);
        }
    }

    void Update()
    {
        Vector2 f = SideFraction() + relativeOffset;
        UIWidget w = container != null ? container.GetComponent<UIWidget>() : null;
        if (w != null)
        {
            Vector3[] c = w.worldCorners;
            transform.position = new Vector3(Mathf.Lerp(c[0].x, c[2].x, f.x), Mathf.Lerp(c[0].y, c[2].y, f.y), transform.position.z);
        }
        else if (container != null) transform.position = new Vector3(container.transform.position.x, container.transform.position.y, transform.position.z);
        else if (uiCamera != null)
        {
            Vector3 p = uiCamera.ViewportToWorldPoint(new Vector3(f.x, f.y, 0f));
            transform.position = new Vector3(p.x, p.y, transform.position.z);
        }
        if (runOnlyOnce && Application.isPlaying) enabled = false;
    }
}
