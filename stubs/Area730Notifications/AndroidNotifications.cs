// Stand-in for Area730.Notifications (the Android local notifications plugin): nothing reaches the system tray.
// Scheduled notifications are kept in AndroidNotifications.Scheduled (with the time each would fire) for a run to
// read; cancelAll empties the list, clearAll forgets the ones already shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Area730.Notifications
{
    public class Notification
    {
        public int Id;
        public string Title;
        public string Body;
        public TimeSpan Delay;
        public DateTime FireTime;
        public bool AlertOnlyOnce;
        public bool AutoCancel;
        public string LargeIcon;
        public string SmallIcon;
    }

    public class NotificationBuilder
    {
        readonly Notification m_Notification;

        public NotificationBuilder(int id, string title, string body)
        {
            m_Notification = new Notification { Id = id, Title = title, Body = body };
        }

        public NotificationBuilder setAlertOnlyOnce(bool value) { m_Notification.AlertOnlyOnce = value; return this; }
        public NotificationBuilder setAutoCancel(bool value) { m_Notification.AutoCancel = value; return this; }
        public NotificationBuilder setDelay(TimeSpan delay) { m_Notification.Delay = delay; return this; }
        public NotificationBuilder setLargeIcon(string icon) { m_Notification.LargeIcon = icon; return this; }
        public NotificationBuilder setSmallIcon(string icon) { m_Notification.SmallIcon = icon; return this; }

        public Notification build()
        {
            return new Notification
            {
                Id = m_Notification.Id, Title = m_Notification.Title, Body = m_Notification.Body, Delay = m_Notification.Delay,
                FireTime = DateTime.Now + m_Notification.Delay, AlertOnlyOnce = m_Notification.AlertOnlyOnce,
                AutoCancel = m_Notification.AutoCancel, LargeIcon = m_Notification.LargeIcon, SmallIcon = m_Notification.SmallIcon
            };
        }
    }

    public static class AndroidNotifications
    {
        public static readonly List<Notification> Scheduled = new List<Notification>();
        public static string UnityClass { get; private set; }

        public static void setUnityClass(string unityClass) { UnityClass = unityClass; }

        /// <summary>Schedules a notification; one with the same id replaces the earlier one, as on Android.</summary>
        public static void scheduleNotification(Notification notification)
        {
            Scheduled.RemoveAll(n => n.Id == notification.Id);
            Scheduled.Add(notification);
            Debug.Log("[Notifications stand-in] #" + notification.Id + " '" + notification.Body + "' at " + notification.FireTime);
        }

        public static void cancelAll()
        {
            Scheduled.Clear();
        }

        public static void clearAll()
        {
            Scheduled.RemoveAll(n => n.FireTime <= DateTime.Now);
        }
    }
}
