using System.Collections.Generic;
using UnityEngine;

/// A rectangle of board cells (lower left index, width and height), used to place objects larger than one cell.
public class MetaCell
{
    public int XIndex;
    public int YIndex;
    public int Width;
    public int Height;

    public MetaCell( int xIndex, int yIndex, int width, int height )
    {
        XIndex = xIndex;
        YIndex = yIndex;
        Width = width;
        Height = height;
    }
}
