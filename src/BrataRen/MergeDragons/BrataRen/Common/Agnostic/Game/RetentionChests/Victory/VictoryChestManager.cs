using System;

namespace BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory
{
    public class VictoryChestManager
    {
        public static event Action UpdatedChests = () => { };
        static int[] CHEST_THRESHOLDS = new[] {199, 374};
        public static VictoryChestVO[] chestsInventory = new[] {new VictoryChestVO(), new VictoryChestVO(), new VictoryChestVO()}; // player owned chests
        public static int chestCount = 3;

        public static bool FeatureIsActive()
        {
            return MergeDragonsAppConfig.RETENTION_CHESTS_ENABLED;
        }

        public static void DeleteChestsInventory()
        {
            chestsInventory = new[] {new VictoryChestVO(), new VictoryChestVO(), new VictoryChestVO()};
        }

        public static int GetCurrentTierIndex() // 0-2; returns what would be the tier of the next chest that is given
        {
            if (LevelDataManager.LevelData["Level_Home"].HomeStats != null)
            {
                var healedDragonLandCount =
                    LevelDataManager.LevelData["Level_Home"].HomeStats.m_healedLand;

                if (healedDragonLandCount <= CHEST_THRESHOLDS[0])
                {
                    return 0;
                }
                else if (healedDragonLandCount <= CHEST_THRESHOLDS[1])
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
            else
            {
                return 0;
            }
        }

        public static void AddNewChestToInventory(string prefabName)
        {
            if (IsThereFreeSpace())
            {
                GGAnalyticsHelper.SendRewardChestEvent("victory", "received", prefabName,
                    NumberOfOccupiedSlots(), -1);

                foreach (var item in chestsInventory)
                {
                    if (item.m_chestPrefabName == VictoryChestVO.k_Empty)
                    {
                        item.m_chestPrefabName = prefabName;
                        item.m_timeUnlockStarted = GGDate.UtcNow();
                        item.m_hasStartedUnlocking = false;

                        UpdatedChests();

#if UNITY_EDITOR || UNITY_ANDROID || UNITY_IOS
                        UnityEngine.Debug.Log("[BRATAREN] Victory Chest: Added chest");
#endif
                        break;
                    }
                }
            }
            else
            {
                GuiManager.ErrorMessage("Tried to add victory chest to inventory but it's full.");
            }
        }

        public static void OnLoad(SaveData_PlayerData data)
        {
            for (var i = 0; i < data.victoryChestsInventory.Count; i++)
            {
                var chest = data.victoryChestsInventory[i].ToVictoryChestVO();
                chestsInventory[i].m_chestPrefabName = chest.m_chestPrefabName;
                chestsInventory[i].m_timeUnlockStarted = chest.m_timeUnlockStarted;
                chestsInventory[i].m_hasStartedUnlocking = chest.m_hasStartedUnlocking;
            }
        }

        public static void OnSave(SaveData_PlayerData data)
        {
            foreach (var chest in chestsInventory)
            {
                var saveDataChest = chest.ToSaveData();
                data.victoryChestsInventory.Add(saveDataChest);
            }
        }

        public static int NumberOfOccupiedSlots()
        {
            var count = 0;

            foreach (var chest in chestsInventory)
            {
                if (chest.m_chestPrefabName != VictoryChestVO.k_Empty)
                {
                    count++;
                }
            }

            return count;
        }

        public static bool IsThereFreeSpace()
        {
            foreach (var chest in chestsInventory)
            {
                if (chest.m_chestPrefabName == VictoryChestVO.k_Empty)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsUnlockingInProgress()
        {
            foreach (var item in chestsInventory)
            {
                if (item.m_hasStartedUnlocking && !item.IsReady())
                {
                    return true;
                }
            }

            return false;
        }

        public static VictoryChestVO GetChestCurrentlyUnlocking()
        {
            foreach (var item in chestsInventory)
            {
                if (item.m_hasStartedUnlocking && !item.IsReady())
                {
                    return item;
                }
            }

            return null;
        }

        public static bool CanStartUnlocking()
        {
            return !IsUnlockingInProgress();
        }

        /// <summary>
        /// Clear the chest at chestIndex for collection
        /// </summary>
        public static void CollectChest(int chestIndex, bool isSkipped = false)
        {
            var victoryChest = chestsInventory[chestIndex];

            var unlockState = isSkipped ? "unlock_skipped" : "collected";
            var prizeUnlockTimeInSec = victoryChest.TimeToUnlockInSeconds();

            GGAnalyticsHelper.SendRewardChestEvent("victory", unlockState, victoryChest.m_chestPrefabName,
                NumberOfOccupiedSlots(), prizeUnlockTimeInSec);
            victoryChest.SetEmpty();

            GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());

            UpdatedChests();
        }

        /// <summary>
        /// Formats a TimeSpan as a string with time units
        /// </summary>
        public static string FormatTimeSpanWithUnits(TimeSpan timeSpan)
        {
            if (timeSpan.Ticks < 0)
            {
                return string.Format(I2.Loc.ScriptLocalization.Script.Time_Second_Unit, 0);
            }
            else if (timeSpan.TotalHours >= 1)
            {
                var hours = string.Format(I2.Loc.ScriptLocalization.Script.Time_Hour_Unit, timeSpan.Hours + (timeSpan.Days * 24));
                var minutes = string.Format(I2.Loc.ScriptLocalization.Script.Time_Minute_Unit, timeSpan.Minutes);
                var seconds = string.Format(I2.Loc.ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds);

                return hours + " " + minutes + " " + seconds;
            }
            else if (timeSpan.TotalMinutes >= 1)
            {
                var minutes = string.Format(I2.Loc.ScriptLocalization.Script.Time_Minute_Unit, timeSpan.Minutes);
                var seconds = string.Format(I2.Loc.ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds);

                return minutes + " " + seconds;
            }

            var s = string.Format(I2.Loc.ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds);
            return s;
        }

        public static string FormatHours(TimeSpan timeSpan)
        {
            var hours = string.Format(I2.Loc.ScriptLocalization.Script.Time_Hour_Unit,
                timeSpan.Hours + (timeSpan.Days * 24));

            return hours ?? "";
        }

        public static void StartUnlocking(int chestIndex)
        {
            var victoryChest = chestsInventory[chestIndex];

            victoryChest.StartUnlocking();

            UpdatedChests();

            GGAnalyticsHelper.SendRewardChestEvent("victory", "unlock_started",
                victoryChest.m_chestPrefabName, NumberOfOccupiedSlots(), -1);
        }

        public static void Debug_ReduceUnlockTimeInUnlockingChest()
        {
            for (var i = 0; i < chestsInventory.Length; i++)
            {
                var chest = chestsInventory[i];
                if (chest.IsUnlocking())
                {
                    chest.m_timeUnlockStarted =
                        GGDate.UtcNow() - chest.TimeToUnlockFromDefinition() + TimeSpan.FromSeconds(30);
                }
            }
        }

        public static void ChestIsNowReady()
        {
            UpdatedChests();
        }
    }
}
