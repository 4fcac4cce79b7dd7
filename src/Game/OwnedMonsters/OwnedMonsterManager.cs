using System.Collections.Generic;
using System.Linq;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// The player's dragons, wherever they are: each monster's drawn object and monster data (home level, the level it
    /// is in now), by GUID. Levels spawn the dragons whose current level they are; leaving or saving a level
    /// writes the live dragons back. Saved as the "_ownedMonsters" file (SaveData_OwnedMonsters).
    /// </summary>
    public static class OwnedMonsterManager
    {
        static SaveData_OwnedMonsters s_data = new SaveData_OwnedMonsters();

        public static int Count { get { return s_data.OwnedMonsters.Count; } }

        public static void Init(SaveData_OwnedMonsters loadedData)
        {
            s_data = loadedData ?? new SaveData_OwnedMonsters();
        }

        public static IBinarySerialization GetSaveData()
        {
            return s_data;
        }

        public static void UpdateMonsterData(Monster monster)
        {
            if (monster == null || monster.Definition == null)
            {
                return;
            }
            SaveData_DrawnObject data = monster.GetSaveDataObject();
            data.m_exists_monsterData = true;
            data.m_monsterData = monster.GetMonsterSaveDataObject();
            s_data.OwnedMonsters[monster.GUID] = data;
        }

        public static void TryRemoveMonster(Monster monster)
        {
            if (monster != null)
            {
                s_data.OwnedMonsters.Remove(monster.GUID);
            }
        }

        public static void UpdateAllOwnedMonsterDataFromCurrentLevel()
        {
            foreach (Monster monster in Monster.Monsters.ToArray())
            {
                if (monster != null && monster.Verify() && !monster.IsIcon && !monster.Dead)
                {
                    UpdateMonsterData(monster);
                }
            }
        }

        public static List<SaveData_DrawnObject> GetMonstersWithCurrentLevel(string levelID)
        {
            return s_data.OwnedMonsters.Values
                .Where(data => data.m_monsterData != null && data.m_monsterData.m_currentLevelID == levelID)
                .ToList();
        }

        /// <summary>Sends a dragon back to its home camp: it leaves the current level and is kept as being at home.</summary>
        public static void UnSummon(Monster monster)
        {
            if (monster == null)
            {
                return;
            }
            if (monster.HasAHome)
            {
                monster.m_currentLevelID = monster.m_homeLevelID;
                UpdateMonsterData(monster);
            }
            else
            {
                TryRemoveMonster(monster);
            }
            monster.DestroyDrawnObject(DeathReasonID.UnSummoned);
        }
    }
}
