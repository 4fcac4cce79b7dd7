/*
 * Manages local notifications. A toggle persisted in the service DB gates scheduling, and
 * permission requests go through the push service only when the app config enables the feature.
 * OnLaunch registers once for users who already have a stored toggle value. ScheduleNotifications
 * computes fire times for energy refill, retention reminders and sleeping dragons, then sends each
 * through the Android plugin with its own fixed id.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using DateTime = System.DateTime;
using I2.Loc;
using Area730.Notifications;

namespace BrataRen.MergeDragons
{
    public class GGNotifications
    {
        private const string KEY__LOCAL_NOTIF = "local_notif_toggle";
        private const string KEY__MIGRATION = "local_notif_migration";

        public bool isLocalNotificationsOn
        {
            get { return GGServices.GetDB().GetBool(KEY__LOCAL_NOTIF, false); }
            set { GGServices.GetDB().SetBool(KEY__LOCAL_NOTIF, value, true); }
        }

        public bool isPermissionGranted
        {
            get { return GGServices.GetPushNotification().HasPermission(); }
        }

        public bool isFeatureEnabled
        {
            get { return MergeDragonsAppConfig.LOCAL_NOTIFICATIONS_ENABLED; }
        }

        public void AskForPermission()
        {
            if (isFeatureEnabled)
            {
                GGServices.GetPushNotification().Register();
            }
        }

        public void OnLaunch()
        {
            // A stored toggle key of either value marks a user who has already seen the setting.
            // The migration flag makes this registration run only once.
            bool permissionAsked = GGServices.GetDB().HasKey(KEY__LOCAL_NOTIF);
            bool hasMigrated = GGServices.GetDB().GetBool(KEY__MIGRATION, false);
            if (!hasMigrated && permissionAsked)
            {
                Debug.Log("[Notifications] Migrating user from previous provider");
                GGServices.GetPushNotification().Register();
                GGServices.GetDB().SetBool(KEY__MIGRATION, true, true);
            }
        }

        public void ToggleLocalNotifications()
        {
            if (isFeatureEnabled)
            {
                // Turning the toggle on asks for permission. Turning it off only flips the stored
                // flag; this method cancels no notifications.
                isLocalNotificationsOn = !isLocalNotificationsOn;
                if (isLocalNotificationsOn)
                {
                    AskForPermission();
                }
            }
        }

        public void ScheduleNotifications()
        {
            if (isFeatureEnabled && isLocalNotificationsOn)
            {
                ScheduleChaliceNotification();
                ScheduleRetentionNotifications();
                ScheduleDragonSleepNotification();
            }
        }

        public void ClearAllNotifications()
        {
            Area730.Notifications.AndroidNotifications.cancelAll();
            Area730.Notifications.AndroidNotifications.clearAll();
        }

        private void ScheduleRetentionNotifications()
        {
            // The two reminders fire one and seven days after this call.
            ScheduleLocalNotification(1001, ScriptLocalization.Script.Notifications_1Day_NoPlay, DateTime.Now.AddDays(1));
            ScheduleLocalNotification(1002, ScriptLocalization.Script.Notifications_7Days_NoPlay, DateTime.Now.AddDays(7));
        }

        private void ScheduleChaliceNotification()
        {
            // Without both a cap and an amount for energy, nothing can be computed, so no
            // notification is scheduled.
            if (!Currencies.CurrencyCaps.ContainsKey(CurrencyID.Energy)
                || !Currencies.CurrencyAmounts.ContainsKey(CurrencyID.Energy))
            {
                return;
            }

            int cap = Currencies.CurrencyCaps[CurrencyID.Energy];
            int current = Currencies.CurrencyAmounts[CurrencyID.Energy];
            int diff = cap - current;
            if (diff > 0)
            {
                TimeStamp nextEnergyTime = Currencies.s_nextEnergyTime;
                if (nextEnergyTime != null)
                {
                    int totalSeconds = nextEnergyTime.SecondsLeft;
                    int secondsPerEnergy = Currencies.k_energyEveryNSeconds;
                    // The next unit arrives after SecondsLeft, and each remaining unit takes a
                    // full interval. Example: cap 10, current 7, 120s left and 300s per unit gives
                    // 120 + 2*300 = 720 seconds.
                    int secondsUntilCap = totalSeconds + ((diff - 1) * secondsPerEnergy);

                    ScheduleLocalNotification(1003, ScriptLocalization.Script.Notifications_Energy_Full, DateTime.Now.AddSeconds(secondsUntilCap));
                }
            }
        }

        private void ScheduleDragonSleepNotification()
        {
            SaveData_Level homeLevelData = Level.LoadSaveFileWithID("Level_Home");
            if (homeLevelData == null || homeLevelData.m_drawnObjectsData == null)
            {
                return;
            }

            List<SaveData_DrawnObject> allObjects = homeLevelData.m_drawnObjectsData;
            bool hasDragonsSleeping = false;
            // Starts at int.MinValue so the first sleeping home always replaces it. The
            // notification waits for the home that wakes last.
            int maxSleepTime = int.MinValue;
            foreach (SaveData_DrawnObject obj in allObjects)
            {
                if (obj.m_exists_monsterHome)
                {
                    SaveData_MonsterHome monsterHome = obj.m_monsterHomeComponent;
                    if (monsterHome.m_existsSleepAppt && obj.Definition != null && monsterHome.m_relaxerGuids != null)
                    {
                        // Dragons are sleeping.
                        hasDragonsSleeping = true;

                        int sleeperCount = monsterHome.m_sleeperGuids.Count;
                        float relaxSeconds = obj.Definition.FloatRegister2 * 60;
                        // Time left on the current sleep appointment, which is used as seconds
                        // below.
                        ulong timeLeft = monsterHome.m_sleepTimeAppointment.m_timestamp - (ulong)new TimeStamp();
                        int morningsIn = Mathf.Clamp(sleeperCount - 1, 0, int.MaxValue);
                        // Each sleeper after the first adds one relax period, taken from
                        // FloatRegister2 in minutes. Clamping keeps zero sleepers from subtracting
                        // time. Example: 3 sleepers, 100s left and 5 minutes gives 100 + 2*300 =
                        // 700 seconds.
                        int earliestMorning = Mathf.CeilToInt((float) timeLeft + (morningsIn * relaxSeconds));
                        if (earliestMorning > maxSleepTime)
                        {
                            maxSleepTime = earliestMorning;
                        }
                    }
                }
            }

            // A total of zero or less means every dragon is already due, so nothing is scheduled.
            if (hasDragonsSleeping && maxSleepTime > 0)
            {
                ScheduleLocalNotification(1004, ScriptLocalization.Script.Notifications_Dragons_Awake, DateTime.Now.AddSeconds(maxSleepTime));
            }

        }

        /// <summary>
        /// Converts the absolute fire time into a delay from now, because the builder takes a
        /// delay. Each notification also gets auto-cancel, alert-once and fixed icons.
        /// </summary>
        private void ScheduleLocalNotification(int id, string text, DateTime fireTime)
        {
            const string unityClass = "com.brataren.activity.UnityPlayerActivity";
            AndroidNotifications.setUnityClass(unityClass);

            NotificationBuilder nb = new NotificationBuilder(id, "MergeDragons!", text);
            nb.setAlertOnlyOnce(true);
            nb.setAutoCancel(true);
            nb.setDelay(fireTime.Subtract(DateTime.Now));
            nb.setLargeIcon("icon_512");
            nb.setSmallIcon("default_icon");

            AndroidNotifications.scheduleNotification(nb.build());
        }
    }
}
