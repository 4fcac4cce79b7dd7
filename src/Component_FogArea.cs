using System.Collections.Generic;
using UnityEngine;
using BrataRen.MergeDragons.Goals;

/// The fog of one fog group: the fog objects over its cells and the goal label that says how to clear it.
/// Completing the group's goal (or a premium purchase) unfogs every cell of the group.
public class Component_FogArea : MonoBehaviour
{
    public FogGroupID m_fogGroup = FogGroupID.NONE;
    public Goal m_fogGoal;

    private readonly List<DrawnObject> m_fogObjects = new List<DrawnObject>();
    private readonly List<Component_FogArea> m_neighbors = new List<Component_FogArea>();
    private Level m_level;
    private bool m_unfogged;
    private bool m_positionLocked;

    public bool IsUnfogged { get { return m_unfogged; } }

    /// Returns false when the level has no goal for this fog group (and the area is not a cloud dungeon one).
    public bool Init( FogGroupID fogGroup, Level level )
    {
        m_fogGroup = fogGroup;
        m_level = level;
        if( level.FogGoals.ContainsKey( fogGroup ) )
        {
            m_fogGoal = level.FogGoals[fogGroup];
        }
        else if( !CloudDungeon.IsCloudDungeonFogId( fogGroup ) )
        {
            Destroy( gameObject );
            return false;
        }
        UpdateCountText();
        return true;
    }

    public void Add( DrawnObject fog )
    {
        if( !m_fogObjects.Contains( fog ) )
        {
            m_fogObjects.Add( fog );
        }
    }

    /// The goal label sits at the centre of the fog objects of the group.
    public void LockInFinalPosition()
    {
        if( m_fogObjects.Count == 0 || m_positionLocked )
        {
            return;
        }
        Vector3 sum = Vector3.zero;
        foreach( DrawnObject fog in m_fogObjects ) sum += fog.DrawnObjectPosition;
        Vector3 center = sum / m_fogObjects.Count;
        transform.position = new Vector3( center.x, center.y, transform.position.z );
        m_positionLocked = true;
    }

    public void FindNeighborFogAreas()
    {
        m_neighbors.Clear();
        foreach( Component_FogArea other in Board.Instance.m_fogMap.FogAreas.Values )
        {
            if( other == this ) continue;
            if( Touches( other ) ) m_neighbors.Add( other );
        }
    }

    bool Touches( Component_FogArea other )
    {
        foreach( DrawnObject mine in m_fogObjects )
        {
            foreach( DrawnObject theirs in other.m_fogObjects )
            {
                if( ( mine.Position2D - theirs.Position2D ).magnitude <= 1.5f ) return true;
            }
        }
        return false;
    }

    /// A fog label shows only when the area borders cleared land, i.e. it is not fully surrounded by fog.
    public void SetVisibilityBasedOnNeighbors()
    {
        bool bordersClearLand = m_neighbors.Count == 0 || m_neighbors.Exists( n => n.m_unfogged );
        gameObject.SetActive( !m_unfogged && bordersClearLand );
    }

    public bool IsAnyPremiumType()
    {
        return m_fogGoal != null && ( m_fogGoal.GoalType == GameActionTypeID.PremiumLand
                                      || m_fogGoal.GoalType == GameActionTypeID.PremiumLand2
                                      || m_fogGoal.GoalType == GameActionTypeID.PremiumLand3 );
    }

    public void UpdateCountText()
    {
        if( m_fogGoal == null )
        {
            return;
        }
        UILabel label = GetComponentInChildren<UILabel>();
        if( label != null ) label.text = m_fogGoal.CountLabelText;
    }

    public void GoalComplete()
    {
        Unfog();
    }

    public void Tapped()
    {
        if( m_fogGoal != null && m_fogGoal.CanPayToSkip && IsAnyPremiumType() )
        {
            m_fogGoal.Skip();
        }
    }

    public void Unfog()
    {
        if( m_unfogged )
        {
            return;
        }
        m_unfogged = true;
        FogMap fogMap = Board.Instance.m_fogMap;
        foreach( DrawnObject fog in m_fogObjects )
        {
            if( fog == null ) continue;
            Vector2 grid = Board.MapWorldToGrid( fog.Position2D );
            fogMap.Set( Mathf.FloorToInt( grid.x ), Mathf.FloorToInt( grid.y ), FogGroupID.NONE );
            Board.Instance.LoadCellDuringGameplay_Unfogged( Mathf.FloorToInt( grid.x ), Mathf.FloorToInt( grid.y ) );
            fog.DestroyDrawnObject( DeathReasonID.PurposeFulfilled );
        }
        m_fogObjects.Clear();
        foreach( Component_FogArea neighbor in m_neighbors ) neighbor.SetVisibilityBasedOnNeighbors();
        gameObject.SetActive( false );
    }

    public void DEBUG_UnfogInstantly()
    {
        Unfog();
    }
}
