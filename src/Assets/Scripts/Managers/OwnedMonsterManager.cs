using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;

/// The player's dragons across all levels, kept as save data by GUID (the MONSTERS save file): each one's
/// home level and the level it is in now. A level loads the dragons whose current level it is.
public static class OwnedMonsterManager
{
    private static SaveData_OwnedMonsters s_data = new SaveData_OwnedMonsters();

    public static void Init( SaveData_OwnedMonsters data )
    {
        s_data = data ?? new SaveData_OwnedMonsters();
    }

    public static IBinarySerialization GetSaveData()
    {
        return s_data;
    }

    public static void UpdateMonsterData( Monster monster )
    {
        if( monster == null || monster.IsIcon || monster.Definition == null )
        {
            return;
        }
        SaveData_DrawnObject data = monster.GetSaveDataObject();
        data.m_exists_monsterData = true;
        data.m_monsterData = monster.GetMonsterSaveDataObject();
        s_data.OwnedMonsters[monster.GUID] = data;
    }

    public static void TryRemoveMonster( Monster monster )
    {
        if( monster != null && s_data.OwnedMonsters.ContainsKey( monster.GUID ) )
        {
            s_data.OwnedMonsters.Remove( monster.GUID );
        }
    }

    /// Saves the state of every dragon in the current level (position, carried object, level ids).
    public static void UpdateAllOwnedMonsterDataFromCurrentLevel()
    {
        foreach( DrawnObject obj in DrawnObject.GetAllDrawnObjects() )
        {
            Monster monster = obj as Monster;
            if( monster != null && !monster.IsIcon && !monster.IsDying() )
            {
                UpdateMonsterData( monster );
            }
        }
    }

    public static List<SaveData_DrawnObject> GetMonstersWithCurrentLevel( string levelID )
    {
        return s_data.OwnedMonsters.Values
                     .Where( d => d.m_exists_monsterData && d.m_monsterData != null && d.m_monsterData.m_currentLevelID == levelID )
                     .ToList();
    }

    /// Sends a summoned dragon back to its home level: it leaves this level and will load at home.
    public static void UnSummon( Monster monster )
    {
        if( monster == null )
        {
            return;
        }
        UpdateMonsterData( monster );
        SaveData_DrawnObject data;
        if( s_data.OwnedMonsters.TryGetValue( monster.GUID, out data ) && data.m_monsterData != null )
        {
            data.m_monsterData.m_currentLevelID = data.m_monsterData.m_homeLevelID;
        }
        monster.DestroyDrawnObject( DeathReasonID.UnSummoned );
    }
}
