// Stand-in for the device's push registration, Google Cloud Messaging (the source of the "platform specific push
// notification registration ID (GCM / APNS)" that PushNotificationGBSModule.RegisterClient takes; the first commit
// names no push plugin of its own). Register hands the app this install's registration id, made once per install
// and kept in PlayerPrefs, as the device keeps it.
using System;
using UnityEngine;

public static class GCM
{
    const string KEY = "gcm.standin.registrationId";

    public static void Register(Action<string> onRegistered)
    {
        string id = PlayerPrefs.GetString(KEY, "");
        if (id.Length == 0)
        {
            id = "gcm-" + Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(KEY, id);
            PlayerPrefs.Save();
        }
        onRegistered(id);
    }
}
