/*
 * Holds the player's owned monsters keyed by guid and converts them to and from a GGSyncObject
 * with Export and Import, and to and from a binary stream with Write and Read. The binary layout
 * is a format number, a count, then each monster's own record. Both loading paths clear the
 * dictionary first. They drop entries that fail validation and log them instead of throwing, so a
 * partly corrupted save still loads its remaining monsters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fabric.Crashlytics;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class SaveData_OwnedMonsters : IBinarySerialization, ISyncObject
    {
        /// <summary>
        /// Write puts this value first, and Read only loads monsters when the stored value is 1 or
        /// more.
        /// </summary>
        private int SaveFormat = 1;
        public readonly UberDictionary<ulong, SaveData_DrawnObject> OwnedMonsters = new UberDictionary<ulong, SaveData_DrawnObject>("Owned Monsters", "OwnedMonsterManager.cs");

        public SaveData_OwnedMonsters()
        { }

        public SaveData_OwnedMonsters(GGBinaryReader r)
        {
            Read(r);
        }

        public SaveData_OwnedMonsters(GGSyncObject data)
        {
            Import(data);
        }

        /// <summary>
        /// Each monster is stored under its guid cast to int. The Monsters container is added even
        /// when no monsters are owned.
        /// </summary>
        public GGSyncObject Export()
        {
            var syncData = new SyncData_OwnedMonsters();
            if (OwnedMonsters != null)
            {
                var ownedMonstersData = new GGSyncObject();
                foreach (var pair in OwnedMonsters)
                {
                    ownedMonstersData.SetValue((int)pair.Key, pair.Value.Export());
                }

                syncData.SetValue((int)SyncData_OwnedMonsters.Keys.Monsters, ownedMonstersData);
            }
            return syncData;
        }

        public void Import(GGSyncObject syncData)
        {
            OwnedMonsters.Clear();

            GGSyncObject ownedMonstersData;
            // If the Monsters key is missing, the dictionary stays empty after the Clear above.
            if (!syncData.TryGetSyncObject(((int)SyncData_OwnedMonsters.Keys.Monsters), out ownedMonstersData))
            {
                return;
            }

            var monsterDataList = new List<SaveData_DrawnObject>();
            var listOfMonsters = ownedMonstersData.GetUnorderedList<SyncData_DrawnObject>();
            foreach (var monsterData in listOfMonsters)
            {
                // Empty entries are skipped silently and are not reported as errors.
                if (monsterData.IsEmpty())
                {
                    continue;
                }

                if (!SaveData_DrawnObject.ValidateDrawnObjectGuid(monsterData))
                {
                    // If there's a problem with the data, stop reading it but continue on
                    var errorMsg = "Found invalid monster in owned monsters list!";
                    Debug.LogError(errorMsg);
                    Crashlytics.Log(errorMsg);
                    continue;
                }

                var newMonsterData = new SaveData_DrawnObject(monsterData);
                monsterDataList.Add(newMonsterData);
            }

            foreach (var monsterData in monsterDataList)
            {
                OwnedMonsters.Add(monsterData.m_guid, monsterData);
            }
        }

        public void Write(GGBinaryWriter w)
        {
            w.Write(SaveFormat);

            // The count goes before the records so Read knows how many records follow.
            w.Write(OwnedMonsters.Count);
            foreach (var ownedMonster in OwnedMonsters.Values)
            {
                ownedMonster.Write(w);
            }
        }

        public void Read(GGBinaryReader r)
        {
            var saveFormat = r.Read<int>();

            var totalErrorCount = 0;

            // With a format below 1 the existing monsters are kept and neither the count nor the
            // records are read.
            if (saveFormat >= 1)
            {
                OwnedMonsters.Clear();
                var numOwned = r.Read<int>();
                for (int i = 0; i < numOwned; ++i)
                {
                    // The record is read from the stream before it is validated, so a rejected
                    // monster still consumes its bytes and the next record starts in the right
                    // place.
                    var drawnObject = new SaveData_DrawnObject(r);
                    if (IsInvalidMonsterData(drawnObject, i))
                    {
                        totalErrorCount++;
                        continue;
                    }
                    OwnedMonsters.Add(drawnObject.m_guid, drawnObject);
                }
            }

            // A single summary message is shown after all records, on top of the message for each
            // bad record.
            if (totalErrorCount > 0)
            {
                GuiManager.ErrorMessage("Total errors when loading saved monster data: " + totalErrorCount);
            }
        }

        /// <summary>
        /// Checks the prefab name first and then the monster data, reporting the first failure with
        /// the record's index in the stream. For example, the third record with an empty prefab
        /// name is reported as monster number 2.
        /// </summary>
        private static bool IsInvalidMonsterData(SaveData_DrawnObject loadedData, int monsterNumber)
        {
            if (loadedData.m_prefabName == string.Empty)
            {
                GuiManager.ErrorMessage("Found invalid monster save data (empty prefab ID) when loading monster number " + monsterNumber + " Other parts of its data may be corrupted as well.");
                return true;
            }
            if (loadedData.m_monsterData == null)
            {
                GuiManager.ErrorMessage("Found invalid monster save data (null monster data in the DrawnObject definition) when loading monster number " + monsterNumber + " Other parts of its data may be corrupted as well.");
                return true;
            }
            return false;
        }
    }
}
