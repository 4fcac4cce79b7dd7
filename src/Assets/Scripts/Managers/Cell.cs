using System.Collections.Generic;
using UnityEngine;

/// One square of the board: its index, its neighbours, its occupant and whether it is dead land.
public class Cell : MonoBehaviour
{
    public static float k_pointMultiplierForHealingDeadTileByPullingObjectFromIt = 1f;

    public int XIndex;
    public int YIndex;
    public Cell m_left;
    public Cell m_right;
    public Cell m_up;
    public Cell m_down;
    public bool IsOutterRingCell;
    public bool IsKeyhole;
    public bool IsUnlocked;
    public FogGroupID KeyedFogGroupId = FogGroupID.NONE;
    public MatchObjectDefinition KeyObjectDefinition;
    public DrawnObject Occupant;

    private Board m_board;
    private float m_deadeningProgress;
    private readonly List<DrawnObject> m_offGridMatchObjects = new List<DrawnObject>();

    public bool Occupied { get { return Occupant != null; } }
    public Component_FilledWithDeath DeathComponent
    {
        get
        {
            Component_FilledWithDeath death = GetComponent<Component_FilledWithDeath>();
            return death != null && !death.IsRemoved ? death : null;
        }
    }
    public bool Dead { get { return DeathComponent != null; } }
    public bool EmptyAndAlive { get { return !Occupied && !Dead && ( !IsKeyhole || IsUnlocked ); } }
    public Vector2 Center { get { return Board.MapGridToWorld( XIndex + 0.5f, YIndex + 0.5f ); } }
    public Renderer Renderer { get { return GetComponentInChildren<Renderer>(); } }

    public void Initialize( Board board, int xIndex, int yIndex )
    {
        m_board = board;
        XIndex = xIndex;
        YIndex = yIndex;
        Vector2 center = Center;
        transform.position = new Vector3( center.x, center.y, transform.position.z );
        name = "Cell [" + xIndex + ", " + yIndex + "]";
    }

    public void InitWallsAndTufts()
    {
        // Edge decorations: a wall where there is no neighbour below, a tuft where there is none above.
        SetChildActive( "Wall", m_down == null );
        SetChildActive( "Tuft", m_up == null );
    }

    void SetChildActive( string childName, bool active )
    {
        Transform child = transform.Find( childName );
        if( child != null )
        {
            child.gameObject.SetActive( active );
        }
    }

    public void SetOccupant( DrawnObject occupant )
    {
        Occupant = occupant;
        if( m_board == null )
        {
            return;
        }
        if( occupant != null )
        {
            m_board.EmptyCells.Remove( this );
            m_board.EmptyLivingCells.Remove( this );
        }
        else
        {
            if( !m_board.EmptyCells.Contains( this ) ) m_board.EmptyCells.Add( this );
            if( !Dead && !m_board.EmptyLivingCells.Contains( this ) ) m_board.EmptyLivingCells.Add( this );
        }
    }

    public void MakeDead( int deadLevel )
    {
        Component_FilledWithDeath death = DeathComponent;
        if( death == null )
        {
            death = ( m_board != null ? m_board : Board.Instance ).AddDeathComponentToCell( this );
        }
        death.InitDeadLevel( deadLevel, gameObject, false );
        // the last living land of a level in play died: the level is lost
        Level level = Game.Instance != null ? Game.Instance.CurrentLevel : null;
        if( level != null && level.State == LevelStateID.Playing && Board.Instance.LivingCells.Count == 0 )
        {
            Game.Instance.Defeated();
        }
    }

    public void AddDeadeningProgress( float progress, int upToLevel )
    {
        Component_FilledWithDeath death = DeathComponent;
        if( death == null )
        {
            // a living cell dies once the progress of its deadening adds up to one
            m_deadeningProgress += progress;
            if( m_deadeningProgress >= 1f )
            {
                m_deadeningProgress = 0f;
                MakeDead( 1 );
            }
            return;
        }
        death.AddDeadeningProgress( progress, upToLevel );
    }

    /// Heals this cell completely when it is dead.
    public bool TryInstantHeal()
    {
        Component_FilledWithDeath death = DeathComponent;
        if( death == null || death.IsImmune() )
        {
            return false;
        }
        death.InstantHeal( 1f );
        return true;
    }

    /// Heals every dead cell around this one (the eight neighbours) completely; true when any was healed.
    public bool TryInfiniteHealNeighbors()
    {
        Board board = m_board != null ? m_board : Board.Instance;
        bool healedAny = false;
        for( int dx = -1; dx <= 1; dx++ )
        {
            for( int dy = -1; dy <= 1; dy++ )
            {
                if( dx == 0 && dy == 0 ) continue;
                Cell neighbor = board.GetCell( XIndex + dx, YIndex + dy, false, false );
                if( neighbor != null && neighbor.TryInstantHeal() )
                {
                    healedAny = true;
                }
            }
        }
        return healedAny;
    }

    public void AddOffGridMatchObject( DrawnObject obj )
    {
        if( !m_offGridMatchObjects.Contains( obj ) )
        {
            m_offGridMatchObjects.Add( obj );
        }
    }

    public void ClearOffGridMatchObjects()
    {
        m_offGridMatchObjects.Clear();
    }

    public SaveData_Cell GetSaveDataObject()
    {
        SaveData_Cell data = new SaveData_Cell();
        data.m_xIndex = XIndex;
        data.m_yIndex = YIndex;
        data.m_exists_deathComponent = Dead;
        if( Dead )
        {
            data.m_deathSaveData = DeathComponent.GetSaveDataObject();
        }
        return data;
    }

    public void InitFromLoadedData( SaveData_Cell data )
    {
        XIndex = data.m_xIndex;
        YIndex = data.m_yIndex;
        Component_FilledWithDeath death = DeathComponent;
        if( data.m_exists_deathComponent )
        {
            if( death == null )
            {
                death = ( m_board != null ? m_board : Board.Instance ).AddDeathComponentToCell( this );
            }
            death.InitFromSave( data.m_deathSaveData, gameObject );
        }
        else if( death != null )
        {
            death.RemoveDeath();
        }
    }
}
