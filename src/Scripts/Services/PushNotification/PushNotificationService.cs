using System;
using BrataRen.Framework.Services.GameBackend;
using UnityEngine;

namespace BrataRen.Framework.PushNotification
{
    /// <summary>
    /// Push notifications where the platform has no push provider (the desktop run): the permission the
    /// player grants through Register is kept in PlayerPrefs, and the device is registered with the
    /// GameBackend PushNotification module under a push id of its own, when that module is enabled.
    /// </summary>
    public class PushNotificationService : IPushNotification
    {
        private const string PERMISSION_PREF = "push_notification_permission";
        private const string PUSH_ID_PREF = "push_notification_id";

        public static IPushNotification GetPlatformService()
        {
            return new PushNotificationService();
        }

        public void Awake()
        {
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public bool HasPermission()
        {
            return PlayerPrefs.GetInt(PERMISSION_PREF, 0) == 1;
        }

        public void Register()
        {
            PlayerPrefs.SetInt(PERMISSION_PREF, 1);

            string pushId = PlayerPrefs.GetString(PUSH_ID_PREF, null);
            if (string.IsNullOrEmpty(pushId))
            {
                pushId = Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString(PUSH_ID_PREF, pushId);
            }
            PlayerPrefs.Save();

            var module = GameBackend.PushNotificationModule;
            if (module != null)
            {
                module.RegisterClient(pushId,
                    registrationId => Debug.Log("[PushNotification] Registered, id=" + registrationId),
                    error => Debug.LogWarning("[PushNotification] Registration failed: " + error.Message));
            }
        }
    }
}
