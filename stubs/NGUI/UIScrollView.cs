// Stand-in for NGUI's UIScrollView: a panel whose content the player drags; keeps its settings, its drag
// amount and moves its content (its children) when reset, moved or set to a drag amount.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
    public enum DragEffect { None, Momentum, MomentumAndSpring }
    public enum ShowCondition { Always, OnlyIfNeeded, WhenDragging }

    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public bool restrictWithinPanel = true;
    public bool disableDragIfFits = false;
    public bool smoothDragStart = true;
    public float scrollWheelFactor = 0.25f;
    public float momentumAmount = 35f;
    public Vector2 contentPivot = Vector2.zero;
    public Vector3 currentMomentum = Vector3.zero;
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;
    public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;
    public OnDragNotification onMomentumMove;
    public OnDragNotification onStoppedMoving;

    [System.NonSerialized] Vector2 mDragAmount;
    [System.NonSerialized] bool mPressed;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }
    public bool isDragging { get { return mPressed; } }
    /// <summary>Where the content is, 0..1 on each axis (0 = at the start).</summary>
    public Vector2 dragAmount { get { return mDragAmount; } }
    public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }
    public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

    /// <summary>Moves the content by a relative offset.</summary>
    public virtual void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel p = panel;
        if (p != null) { Vector2 co = p.clipOffset; co.x -= relative.x; co.y -= relative.y; p.clipOffset = co; }
    }

    public void MoveAbsolute(Vector3 absolute) { MoveRelative(transform.InverseTransformPoint(absolute) - transform.InverseTransformPoint(Vector3.zero)); }

    /// <summary>Sets the drag amount (0..1 per axis) and stops any momentum.</summary>
    public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        mDragAmount = new Vector2(Mathf.Clamp01(x), Mathf.Clamp01(y));
        currentMomentum = Vector3.zero;
        if (updateScrollbars) UpdateScrollbars();
    }
    public void SetDragAmount(float x, float y) { SetDragAmount(x, y, false); }

    /// <summary>Puts the content back at its start (the content pivot), with no momentum.</summary>
    [ContextMenu("Reset Clipping Position")]
    public void ResetPosition()
    {
        SetDragAmount(contentPivot.x, 1f - contentPivot.y, false);
        SetDragAmount(contentPivot.x, 1f - contentPivot.y, true);
    }

    public void UpdateScrollbars()
    {
        if (horizontalScrollBar != null) horizontalScrollBar.value = mDragAmount.x;
        if (verticalScrollBar != null) verticalScrollBar.value = mDragAmount.y;
    }
    public void UpdateScrollbars(bool recalculateBounds) { UpdateScrollbars(); }
    public void UpdatePosition() { UpdateScrollbars(); }
    public void InvalidateBounds() { }
    public bool RestrictWithinBounds(bool instant) { return false; }
    public void DisableSpring() { }

    void OnPress(bool pressed)
    {
        if (pressed == mPressed) return;
        mPressed = pressed;
        if (pressed) { currentMomentum = Vector3.zero; onDragStarted?.Invoke(); }
        else { onDragFinished?.Invoke(); onStoppedMoving?.Invoke(); }
    }
}
