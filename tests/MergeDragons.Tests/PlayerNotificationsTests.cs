using System;
using System.Collections.Generic;
using System.Linq;
using Area730.Notifications;
using BrataRen.Framework.PushNotification;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>The local notifications (GGNotifications, as Game and Modal_Settings drive them) and the player's
    /// rewarded video counters (GGPlayer).</summary>
    public class PlayerNotificationsTests : IDisposable
    {
        readonly IPersistencyService m_DB = TestGame.DB;
        readonly GGLocalSaveManager m_SavedLocalManager = GGSaveLoad.localManager;
        readonly IDisposable m_Push;
        readonly bool m_HadCap, m_HadAmount;
        readonly int m_Cap, m_Amount;
        readonly TimeStamp m_NextEnergy = Currencies.s_nextEnergyTime;

        public PlayerNotificationsTests()
        {
            foreach (string key in new[] { "local_notif_toggle", "local_notif_migration", "sttg/pushnotification/permission", "rv_chalice_cooldown", "rv_dragon_sleep_cooldown" })
                m_DB.Remove(key);
            // As GGServices registers it.
            m_Push = TestGame.Use(typeof(IPushNotification), PushNotificationService.GetPlatformService());
            m_HadCap = Currencies.CurrencyCaps.TryGetValue(CurrencyID.Energy, out m_Cap);
            m_HadAmount = Currencies.CurrencyAmounts.TryGetValue(CurrencyID.Energy, out m_Amount);
            AndroidNotifications.cancelAll();
            // As Game.postGGServicesInitAwake sets it: no home level saved here, so no dragons asleep.
            GGSaveLoad.localManager = new GGLocalSaveManager("t1_no_save");
        }

        public void Dispose()
        {
            foreach (string key in new[] { "local_notif_toggle", "local_notif_migration", "sttg/pushnotification/permission", "rv_chalice_cooldown", "rv_dragon_sleep_cooldown" })
                m_DB.Remove(key);
            Currencies.CurrencyCaps.Remove(CurrencyID.Energy);
            Currencies.CurrencyAmounts.Remove(CurrencyID.Energy);
            if (m_HadCap) Currencies.CurrencyCaps[CurrencyID.Energy] = m_Cap;
            if (m_HadAmount) Currencies.CurrencyAmounts[CurrencyID.Energy] = m_Amount;
            Currencies.s_nextEnergyTime = m_NextEnergy;
            m_Push.Dispose();
            AndroidNotifications.cancelAll();
            GGSaveLoad.localManager = m_SavedLocalManager;
        }

        [Fact]
        public void TurningNotificationsOnAsksPermissionAndPauseSchedulesTheReminders()
        {
            var notifications = new GGNotifications();
            notifications.ScheduleNotifications();
            Assert.Empty(AndroidNotifications.Scheduled);

            notifications.ToggleLocalNotifications();
            Assert.True(notifications.isLocalNotificationsOn);
            Assert.True(notifications.isPermissionGranted);

            Currencies.CurrencyCaps[CurrencyID.Energy] = 10;
            Currencies.CurrencyAmounts[CurrencyID.Energy] = 7;
            Currencies.s_nextEnergyTime = new TimeStamp(100);
            int everyN = Currencies.k_energyEveryNSeconds;
            notifications.ScheduleNotifications();

            Assert.Equal(new[] { 1001, 1002, 1003 }, AndroidNotifications.Scheduled.Select(n => n.Id).OrderBy(i => i));
            Assert.Equal("com.brataren.activity.UnityPlayerActivity", AndroidNotifications.UnityClass);
            Notification energy = AndroidNotifications.Scheduled.Single(n => n.Id == 1003);
            Assert.Equal("MergeDragons!", energy.Title);
            Assert.InRange(energy.Delay.TotalSeconds, 100 + 2 * everyN - 2, 100 + 2 * everyN + 1);
            Assert.InRange(AndroidNotifications.Scheduled.Single(n => n.Id == 1002).Delay.TotalDays, 6.99, 7.01);

            notifications.ClearAllNotifications();
            Assert.Empty(AndroidNotifications.Scheduled);

            notifications.ToggleLocalNotifications();
            notifications.ScheduleNotifications();
            Assert.Empty(AndroidNotifications.Scheduled);
        }

        [Fact]
        public void LaunchMigratesAPlayerWhoWasAskedBeforeOnlyOnce()
        {
            var notifications = new GGNotifications();
            notifications.OnLaunch();
            Assert.False(notifications.isPermissionGranted);

            m_DB.SetBool("local_notif_toggle", true);
            notifications.OnLaunch();
            Assert.True(notifications.isPermissionGranted);
            Assert.True(m_DB.GetBool("local_notif_migration", false));
        }

        [Fact]
        public void RewardedVideoCountersCountUpWithinTheCooldownAndStartOverAfterIt()
        {
            m_DB.SetInt("rv_dragon_sleep_cooldown", 60);
            var player = new GGPlayer();
            player.IncrementRvDragonSleepCount();
            player.IncrementRvDragonSleepCount();
            Assert.Equal(2, player.rvDragonSleepWatchCount);

            player.rvDragonSleepWatchTime = DateTime.UtcNow.AddMinutes(-61).ToFileTimeUtc();
            player.IncrementRvDragonSleepCount();
            Assert.Equal(1, player.rvDragonSleepWatchCount);
            Assert.True(DateTime.FromFileTimeUtc(player.rvDragonSleepWatchTime) > DateTime.UtcNow.AddMinutes(-1));

            m_DB.SetInt("rv_chalice_cooldown", 30);
            player.IncrementRvChaliceCount();
            player.IncrementRvChaliceCount();
            Assert.Equal(2, player.rvChaliceWatchCount);
            player.rvChaliceWatchTime = DateTime.UtcNow.AddMinutes(-31).ToFileTimeUtc();
            player.ResetRvChaliceCount();
            Assert.Equal(0, player.rvChaliceWatchCount);
        }
    }
}
