using UnityEngine;

/// A 2D rectangle given by its four edges.
public class UberBounds
{
    public float Left;
    public float Right;
    public float Bottom;
    public float Top;

    public UberBounds( float left, float right, float bottom, float top )
    {
        Left = left;
        Right = right;
        Bottom = bottom;
        Top = top;
    }
}
