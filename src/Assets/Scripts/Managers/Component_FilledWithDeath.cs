using System.Collections.Generic;
using UnityEngine;

/// Marks a cell as dead land. Its dead level (1 = lightly dead, higher = deeper) is healed by matches
/// on the cell; at zero the component removes itself and the cell is alive again.
public class Component_FilledWithDeath : MonoBehaviour
{
    /// Dead levels from lightly to deeply dead, used by the world map to show a level's state.
    public static List<int> LowToHighDeadLevels = new List<int> { 1, 2, 3 };

    public int DeadLevel;
    public int OriginalDeadLevel;
    public bool m_immuneToHealing;

    private Cell m_cell;
    private float m_deadeningProgress;

    public bool NeedsMoreHealing { get { return DeadLevel > 0; } }

    public void InitDeadLevel( int deadLevel, GameObject cellObject, bool isOriginal )
    {
        m_cell = cellObject.GetComponent<Cell>();
        DeadLevel = Mathf.Max( 1, deadLevel );
        if( isOriginal || OriginalDeadLevel == 0 )
        {
            OriginalDeadLevel = DeadLevel;
        }
        RegisterWithBoard();
    }

    public void InitFromSave( SaveData_DeathComponent data, GameObject cellObject )
    {
        m_cell = cellObject.GetComponent<Cell>();
        DeadLevel = data != null ? data.m_deadLevel : 1;
        OriginalDeadLevel = data != null ? data.m_originalDeadLevel : DeadLevel;
        RegisterWithBoard();
    }

    public SaveData_DeathComponent GetSaveDataObject()
    {
        SaveData_DeathComponent data = new SaveData_DeathComponent();
        data.m_deadLevel = DeadLevel;
        data.m_originalDeadLevel = OriginalDeadLevel;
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

    /// Shows how dead this cell is when the player touches it.
    public void TryShowMeterFromPlayerTouch()
    {
        if( m_cell != null && m_cell.Occupied )
        {
            FloatingText.CreateInfoText( DeadLevel + "/" + OriginalDeadLevel, InfoTextColorID.Red, m_cell.Occupant );
        }
    }

    /// Enemies deaden the land: progress adds up to one more dead level, up to upToLevel.
    public void AddDeadeningProgress( float progress, int upToLevel )
    {
        if( DeadLevel >= upToLevel )
        {
            return;
        }
        m_deadeningProgress += progress;
        while( m_deadeningProgress >= 1f && DeadLevel < upToLevel )
        {
            m_deadeningProgress -= 1f;
            DeadLevel++;
        }
    }

    public void InstantHeal( int levels )
    {
        DeadLevel = Mathf.Max( 0, DeadLevel - levels );
        if( DeadLevel == 0 )
        {
            Board board = Board.Instance;
            if( board != null && m_cell != null )
            {
                board.DeadCells.Remove( m_cell );
                if( !board.LivingCells.Contains( m_cell ) ) board.LivingCells.Add( m_cell );
                if( !m_cell.Occupied && !board.EmptyLivingCells.Contains( m_cell ) ) board.EmptyLivingCells.Add( m_cell );
            }
            Destroy( this );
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
