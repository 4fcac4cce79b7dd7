/*
 * Runs a daily free chest on a 23-hour cooldown, keeping all state in static fields shared by
 * every caller. OnLoad and OnSave copy the last-claim time (as a UTC file time) and the claim
 * count to and from the save data. TryClaimChest is the one path that grants a chest: it checks
 * the cooldown, picks the chest id from the claim count, then restarts the timer, bumps the count,
 * saves and sends an analytics event. GGDate supplies the current UTC time and converts Unix
 * seconds.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

namespace BrataRen.MergeDragons
{
    public class GGDailyChestsManager
    {
        private static readonly TimeSpan dailyChestInterval = new TimeSpan(0, 23, 0, 0);
        /// <summary>
        /// Starts five days back, so a chest is unlocked until OnLoad replaces this value.
        /// </summary>
        private static DateTime _timeOfLastDailyChest = GGDate.UtcNow() - TimeSpan.FromDays(5);
        private static int _totalDailyFreeChestsReceived;

        public static void OnLoad(SaveData_PlayerData data)
        {
            _timeOfLastDailyChest = DateTime.FromFileTimeUtc(data.timeOfLastDailyChest);
            _totalDailyFreeChestsReceived = data.totalDailyChestsReceived;
        }

        public static void OnSave(SaveData_PlayerData data)
        {
            data.timeOfLastDailyChest = _timeOfLastDailyChest.ToFileTimeUtc();
            data.totalDailyChestsReceived = _totalDailyFreeChestsReceived;
        }

        public static bool IsDailyChestUnlocked()
        {
            return GGDate.UtcNow() > (_timeOfLastDailyChest + dailyChestInterval);
        }

        public static void FastForwardToNextChest()
        {
            // Sets the last claim exactly one interval back; the strict comparison in
            // IsDailyChestUnlocked turns true once the clock moves past this instant.
            _timeOfLastDailyChest = GGDate.UtcNow() - dailyChestInterval;
        }

        public static TimeSpan GetTimeUntilDailyChestUnlocked()
        {
            // Goes negative once the chest is unlocked.
            return (_timeOfLastDailyChest + dailyChestInterval) - GGDate.UtcNow();
        }

        private static void ResetDailyChestTimer()
        {
            _timeOfLastDailyChest = GGDate.UtcNow();
            _totalDailyFreeChestsReceived++;
            GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
        }

        private static string GetIdOfNextDailyChest()
        {
            return DailyChestDefinition.GetChestDefinitionAfterDays(_totalDailyFreeChestsReceived).ChestId;
        }

        public static int GetTotalChestsCollected()
        {
            return _totalDailyFreeChestsReceived;
        }

        public static float GetFractionOfTimeLeft()
        {
            // One minus remaining over interval: right after a claim 23h remain, giving 0; after
            // 11.5h it gives 0.5; past unlock the negative remainder pushes it above 1.
            return 1 - (float)(GetTimeUntilDailyChestUnlocked().TotalSeconds / dailyChestInterval.TotalSeconds);
        }

        public static string TryClaimChest()
        {
            if (!IsDailyChestUnlocked())
            {
                return null;
            }

            // The id must be read before ResetDailyChestTimer increments the count it is chosen
            // from.
            string chestId = GetIdOfNextDailyChest();
            ResetDailyChestTimer();
            GGAnalyticsHelper.SendRewardChestEvent("loyalty", "collected", chestId, -1, -1);
            return chestId;
        }
    }

    public static class GGDate
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime FromUnixTime(long unixTimeInSeconds)
        {
            return Epoch.AddSeconds(unixTimeInSeconds);
        }

        public static DateTime UtcNow()
        {
            return DateTime.UtcNow;
        }
    }

}
