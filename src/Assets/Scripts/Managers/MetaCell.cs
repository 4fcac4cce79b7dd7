using System.Collections.Generic;
using UnityEngine;

/// A rectangle of board cells (lower left index, width and height), used to place objects larger than one cell.
public class MetaCell
{
    public int m_xIndex;
    public int m_yIndex;
    public int m_widthInCells;
    public int m_heightInCells;

    public MetaCell( int xIndex, int yIndex, int widthInCells, int heightInCells )
    {
        m_xIndex = xIndex;
        m_yIndex = yIndex;
        m_widthInCells = widthInCells;
        m_heightInCells = heightInCells;
    }

    /// The lower left cell.
    public Cell Anchor { get { return Board.Instance.GetCell( m_xIndex, m_yIndex, false, false ); } }
    public bool HasCell { get { return Anchor != null; } }
    public int Area { get { return m_widthInCells * m_heightInCells; } }

    public IEnumerable<Cell> Cells
    {
        get
        {
            for( int x = m_xIndex; x < m_xIndex + m_widthInCells; x++ )
            {
                for( int y = m_yIndex; y < m_yIndex + m_heightInCells; y++ )
                {
                    yield return Board.Instance.GetCell( x, y, false, false );
                }
            }
        }
    }

    /// World position of the centre of the rectangle.
    public Vector2 Center { get { return Board.MapGridToWorld( m_xIndex + m_widthInCells * 0.5f, m_yIndex + m_heightInCells * 0.5f ); } }
    public float X { get { return Center.x; } }
    public float Y { get { return Center.y; } }

    public bool Occupied
    {
        get
        {
            foreach( Cell cell in Cells )
            {
                if( cell != null && cell.Occupied ) return true;
            }
            return false;
        }
    }

    public bool HasAnyDeadCells()
    {
        foreach( Cell cell in Cells )
        {
            if( cell != null && cell.Dead ) return true;
        }
        return false;
    }

    public bool MeetsRequirements( bool allowOccupiedCells, bool allowDeadCells, bool allowStickyCells )
    {
        foreach( Cell cell in Cells )
        {
            if( cell == null ) return false;
            if( cell.IsKeyhole && !cell.IsUnlocked ) return false;
            if( !allowOccupiedCells && cell.Occupied ) return false;
            if( !allowDeadCells && cell.Dead ) return false;
            if( !allowStickyCells && cell.Occupied && cell.Occupant.Definition != null && cell.Occupant.Definition.KeepAtBirthPoint ) return false;
        }
        return true;
    }

    public bool CanBeOccupiedBy( DrawnObject obj )
    {
        foreach( Cell cell in Cells )
        {
            if( cell == null || ( cell.IsKeyhole && !cell.IsUnlocked ) ) return false;
            if( cell.Occupied && cell.Occupant != obj ) return false;
        }
        return true;
    }

    public bool IsFullyOccupiedBy( DrawnObject obj )
    {
        foreach( Cell cell in Cells )
        {
            if( cell == null || cell.Occupant != obj ) return false;
        }
        return true;
    }

    /// True when the two rectangles overlap along x or along y (they sit in the same row or column band).
    public bool SharesXorYOverlap( MetaCell other )
    {
        bool xOverlap = m_xIndex < other.m_xIndex + other.m_widthInCells && other.m_xIndex < m_xIndex + m_widthInCells;
        bool yOverlap = m_yIndex < other.m_yIndex + other.m_heightInCells && other.m_yIndex < m_yIndex + m_heightInCells;
        return xOverlap || yOverlap;
    }

    public void Occupy( DrawnObject obj )
    {
        foreach( Cell cell in Cells )
        {
            if( cell != null ) cell.SetOccupant( obj );
        }
    }

    public void Vacate( DrawnObject obj )
    {
        foreach( Cell cell in Cells )
        {
            if( cell != null && cell.Occupant == obj ) cell.SetOccupant( null );
        }
    }
}
