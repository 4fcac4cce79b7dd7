/*
 * Models one victory chest slot with three fields: a prefab name (or the k_Empty marker), the UTC
 * time unlocking started, and whether unlocking has started. Every state query is computed from
 * these fields. They are compared with the unlock duration looked up by prefab name in
 * MatchObjectDefinition.Definitions, and with elapsed UTC time. StartUnlocking stamps the time and
 * saves player data, and SetEmpty resets the slot. ToSaveData turns the start time into a UTC
 * file-time long for storage.
 */
using System;

namespace BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory
{
    public class VictoryChestVO
    {
        public static string k_Empty = "Empty";
        public string m_chestPrefabName = k_Empty;
        public DateTime m_timeUnlockStarted = GGDate.UtcNow();
        public bool m_hasStartedUnlocking = false;

        public SaveData_VictoryChest ToSaveData()
        {
            return new SaveData_VictoryChest
            {
                m_chestPrefabName = m_chestPrefabName,
                m_timeUnlockStarted = m_timeUnlockStarted.ToFileTimeUtc(),
                m_hasStartedUnlocking = m_hasStartedUnlocking
            };
        }

        /// <summary>
        /// Empty is checked first, so an empty slot reads Empty even if the started flag is set. A
        /// slot that has started unlocking reads Ready once elapsed time reaches the duration, and
        /// Unlocking before that. A slot that never started reads Locked.
        /// </summary>
        public VictoryChestState GetState()
        {
            if (m_chestPrefabName == k_Empty)
            {
                return VictoryChestState.Empty;
            }
            else if (m_hasStartedUnlocking)
            {
                if (IsReady())
                {
                    return VictoryChestState.Ready;
                }
                else
                {
                    return VictoryChestState.Unlocking;
                }
            }

            return VictoryChestState.Locked;
        }

        public bool IsReady()
        {
            return TimeSinceUnlockStarted() >= TimeToUnlockFromDefinition();
        }

        public TimeSpan TimeToUnlockFromDefinition()
        {
            return TimeSpan.FromSeconds(MatchObjectDefinition.Definitions[m_chestPrefabName].TimedUnlockSeconds);
        }

        public TimeSpan TimeSinceUnlockStarted()
        {
            return DateTime.UtcNow - m_timeUnlockStarted;
        }

        public int TimeToUnlockInSeconds()
        {
            // Clamped at zero so a finished chest reports 0, not a negative number. For example, a
            // 3600 s unlock with 4000 s elapsed gives -400, which becomes 0. The cast truncates
            // fractional seconds.
            return UnityEngine.Mathf.Max(0, (int)(TimeToUnlockFromDefinition() - TimeSinceUnlockStarted()).TotalSeconds);
        }
        
        public void StartUnlocking()
        {
            m_hasStartedUnlocking = true;
            m_timeUnlockStarted = GGDate.UtcNow();
            GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
        }

        public void SetEmpty()
        {
            m_hasStartedUnlocking = false;
            m_chestPrefabName = k_Empty;
            m_timeUnlockStarted = GGDate.UtcNow();
        }

        public bool IsNotEmpty()
        {
            return m_chestPrefabName != k_Empty;
        }
        
        public bool IsUnlocking()
        {
            return m_chestPrefabName != k_Empty && m_hasStartedUnlocking;
        }

        public string GetFormattedTimeRemaining()
        {
            // When the remaining time is negative, FormatTimeSpanWithUnits returns its
            // zero-seconds text.
            return
                VictoryChestManager.FormatTimeSpanWithUnits(TimeToUnlockFromDefinition() - TimeSinceUnlockStarted());
        }

        public double GetRemainingTimePercentage()
        {
            // Returns the elapsed fraction of the unlock time, not the remaining one. For example,
            // 1800 s elapsed of 3600 s gives 0.5, and the value rises above 1 once the chest is
            // ready.
            return TimeSinceUnlockStarted().TotalMilliseconds / TimeToUnlockFromDefinition().TotalMilliseconds;
        }
    }
}
