/*
 * Serializable per-player counters and reset times for social features and rewarded videos.
 * Rewarded-video counts run in cooldown windows. A window opens with the first watch, and its
 * start is stored as a UTC file time. The count drops to zero once the configured number of
 * minutes has passed.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    [Serializable]
    public class GGPlayer
    {
        public int socialDragonClaimed;

        public int invitesSent;
        public long inviteResetTime;

        public int giftsSent;
        public long giftResetTime;

        public long findFriendsResetTime;
        public List<string> cachedFindFriendsIds;

        // REWARDED VIDEOS.
        public int rvChaliceWatchCount;
        public long rvChaliceWatchTime;
        public int rvDragonSleepWatchCount;
        public long rvDragonSleepWatchTime;

        // PEPPE.
        public bool isPeppeEnabled;

        public void IncrementRvChaliceCount()
        {
            // The expiry check runs first, so a watch after the cooldown starts a new window with
            // count 1 and a fresh start time.
            ResetRvChaliceCount();
            if (rvChaliceWatchCount == 0)
            {
                rvChaliceWatchTime = DateTime.UtcNow.ToFileTimeUtc();
            }
            ++rvChaliceWatchCount;
        }

        public void ResetRvChaliceCount()
        {
            if (IsTimerExpired(rvChaliceWatchTime, MergeDragonsAppConfig.RV_CHALICE_COOLDOWN))
            {
                rvChaliceWatchCount = 0;
            }
        }

        public void ForceResetChaliceCount()
        {
            rvChaliceWatchCount = 0;
        }

        public void IncrementRvDragonSleepCount()
        {
            ResetRvDragonSleepCount();
            if (rvDragonSleepWatchCount == 0)
            {
                rvDragonSleepWatchTime = DateTime.UtcNow.ToFileTimeUtc();
            }
            ++rvDragonSleepWatchCount;
        }

        public void ResetRvDragonSleepCount()
        {
            if (IsTimerExpired(rvDragonSleepWatchTime, MergeDragonsAppConfig.RV_DRAGON_SLEEP_COOLDOWN))
            {
                rvDragonSleepWatchCount = 0;
            }
        }

        /// <summary>
        /// A timestamp that FromFileTimeUtc rejects, or a date overflow, is reported and treated as
        /// expired so the counters reset. A default of zero is long past, so it also counts as
        /// expired.
        /// </summary>
        private bool IsTimerExpired(long timestamp, int minutes)
        {
            try
            {
                DateTime time = DateTime.FromFileTimeUtc(timestamp);
                return DateTime.UtcNow >= time.AddMinutes(minutes);
            }
            catch (Exception ex)
            {
                GuiManager.ErrorMessage(ex);
                return true;
            }
        }
    }
}
