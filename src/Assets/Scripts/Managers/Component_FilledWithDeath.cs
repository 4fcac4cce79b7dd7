using System.Collections.Generic;
using UnityEngine;

/// Marks a cell as dead land. Its dead level says how much healing it needs (HP) and what its revival is worth;
/// matches on the cell heal it, enemies deepen it. Healed to zero, the component goes and the cell lives again.
public class Component_FilledWithDeath : MonoBehaviour
{
    /// Dead levels from lightly to deeply dead (also used by the world map to show a level's state).
    public static List<DeadLevel> LowToHighDeadLevels = new List<DeadLevel>
    {
        new DeadLevel( 1, 1, 10 ),
        new DeadLevel( 2, 3, 25 ),
        new DeadLevel( 3, 6, 50 ),
    };

    public DeadLevel DeadLevel;
    public int OriginalDeadLevel;
    public float m_hpLeft;
    public float m_revivalMultiplier = 1f;
    public bool m_immuneToHealing;

    private Cell m_cell;
    private float m_deadeningProgress;
    private bool m_removed;

    /// True once the cell has come back to life (the component is on its way out).
    public bool IsRemoved { get { return m_removed; } }

    public bool NeedsMoreHealing { get { return m_hpLeft > 0f; } }

    static DeadLevel GetDeadLevel( int level )
    {
        int index = Mathf.Clamp( level, 1, LowToHighDeadLevels.Count ) - 1;
        return LowToHighDeadLevels[index];
    }

    public void InitDeadLevel( int deadLevel, GameObject cellObject, bool isOriginal )
    {
        m_cell = cellObject.GetComponent<Cell>();
        DeadLevel = GetDeadLevel( deadLevel );
        m_hpLeft = DeadLevel.HP;
        if( isOriginal || OriginalDeadLevel == 0 )
        {
            OriginalDeadLevel = DeadLevel.Level;
        }
        RegisterWithBoard();
    }

    public void InitFromSave( SaveData_DeathComponent data, GameObject cellObject )
    {
        m_cell = cellObject.GetComponent<Cell>();
        DeadLevel = GetDeadLevel( data != null ? data.m_deadLevel : 1 );
        m_hpLeft = data != null ? data.m_hpTarget : DeadLevel.HP;
        m_revivalMultiplier = data != null && data.m_revivalMultiplier > 0f ? data.m_revivalMultiplier : 1f;
        if( OriginalDeadLevel == 0 ) OriginalDeadLevel = DeadLevel.Level;
        RegisterWithBoard();
    }

    public SaveData_DeathComponent GetSaveDataObject()
    {
        SaveData_DeathComponent data = new SaveData_DeathComponent();
        data.m_deadLevel = DeadLevel.Level;
        data.m_hpTarget = m_hpLeft;
        data.m_hpMax = DeadLevel.HP;
        data.m_revivalPoints = DeadLevel.RevivalPoints;
        data.m_revivalMultiplier = m_revivalMultiplier;
        return data;
    }

    public void SetOriginalDeadLevelValue( int deadLevel )
    {
        OriginalDeadLevel = deadLevel;
    }

    public bool IsImmune()
    {
        return m_immuneToHealing;
    }

    /// Shows how much healing this cell still needs when the player touches it.
    public void TryShowMeterFromPlayerTouch()
    {
        if( m_cell != null && m_cell.Occupied )
        {
            FloatingText.CreateInfoText( Mathf.CeilToInt( m_hpLeft ) + "/" + DeadLevel.HP, InfoTextColorID.Red, m_cell.Occupant );
        }
    }

    /// Enemies deaden the land: progress adds up to one more dead level at a time, up to upToLevel.
    public void AddDeadeningProgress( float progress, int upToLevel )
    {
        if( DeadLevel.Level >= upToLevel )
        {
            return;
        }
        m_deadeningProgress += progress;
        while( m_deadeningProgress >= 1f && DeadLevel.Level < upToLevel )
        {
            m_deadeningProgress -= 1f;
            DeadLevel = GetDeadLevel( DeadLevel.Level + 1 );
            m_hpLeft = DeadLevel.HP;
        }
    }

    /// A match on this cell heals it by `healing` HP; true when the cell came back to life.
    public bool Heal( float healing )
    {
        if( m_immuneToHealing )
        {
            return false;
        }
        m_hpLeft -= healing;
        if( m_hpLeft > 0f )
        {
            return false;
        }
        InstantHeal( m_revivalMultiplier );
        return true;
    }

    /// Heals the cell at once; its revival points, times the multiplier, go to the level's score.
    public void InstantHeal( float revivalPointsMultiplier )
    {
        m_hpLeft = 0f;
        int points = Mathf.RoundToInt( DeadLevel.RevivalPoints * revivalPointsMultiplier );
        if( points > 0 && Game.Instance != null && Game.Instance.CurrentLevel != null )
        {
            Game.Instance.CurrentLevel.UpdatePointsCount( points );
        }
        RemoveDeath();
        GoalManager.HealLandCell();
    }

    /// The cell lives again (no points).
    public void RemoveDeath()
    {
        if( m_removed )
        {
            return;
        }
        m_removed = true;
        Board board = Board.Instance;
        if( board != null && m_cell != null )
        {
            board.DeadCells.Remove( m_cell );
            if( !board.LivingCells.Contains( m_cell ) ) board.LivingCells.Add( m_cell );
            if( !m_cell.Occupied && !board.EmptyLivingCells.Contains( m_cell ) ) board.EmptyLivingCells.Add( m_cell );
        }
        Destroy( this );
        // a neighbour healer standing here wakes up when the land under it lives again
        Component_NeighborHealer healer = m_cell != null && m_cell.Occupied ? m_cell.Occupant.GetComponent<Component_NeighborHealer>() : null;
        if( healer != null )
        {
            healer.NeighborWasHealed();
        }
    }

    void RegisterWithBoard()
    {
        Board board = Board.Instance;
        if( board == null || m_cell == null )
        {
            return;
        }
        if( !board.DeadCells.Contains( m_cell ) ) board.DeadCells.Add( m_cell );
        board.LivingCells.Remove( m_cell );
        board.EmptyLivingCells.Remove( m_cell );
    }
}
