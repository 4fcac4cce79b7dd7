// Stand-in for NGUI's UIScrollView: a panel whose content the player drags; keeps its settings and how far its
// content is scrolled (0..1 on each axis), which ResetPosition puts back at the start.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

    public Movement movement = Movement.Horizontal;
    /// <summary>Where the content starts: (0, 1) is its top-left.</summary>
    public Vector2 contentPivot = new Vector2(0f, 1f);

    [System.NonSerialized] Vector2 mDragAmount;

    /// <summary>Scrolls to the drag amount (0..1 on each axis).</summary>
    public void SetDragAmount(float x, float y, bool updateScrollbars = false)
    {
        mDragAmount = new Vector2(Mathf.Clamp01(x), Mathf.Clamp01(y));
    }

    /// <summary>Scrolls back to the start of the content (its pivot).</summary>
    public void ResetPosition()
    {
        SetDragAmount(contentPivot.x, 1f - contentPivot.y);
    }
}
