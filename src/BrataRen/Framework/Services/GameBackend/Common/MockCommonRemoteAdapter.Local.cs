using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.GameBackend.Common {
    /// <summary>
    /// The mock adapter's answers, computed on the device: the server time is the local UTC clock,
    /// the application settings are this build's, the client IP is the loopback address.
    /// </summary>
    public partial class MockCommonRemoteAdapter {
        public void GetCurrentServerUTC(string i_callbackPayload, Action<string, double?, double?> i_onSuccess, Action<GameBackendServiceException> i_onError) {
            double milliseconds = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            i_onSuccess(i_callbackPayload, Math.Floor(milliseconds / 1000d), Math.Floor(milliseconds));
        }

        public void GetApplicationSettings(string i_applicationID, Action<RemoteAppSettings> i_onSuccess, Action<GameBackendServiceException> i_onError) {
            i_onSuccess(new RemoteAppSettings {
                CurrentVersion = Application.version,
                ForceUpdate = false,
                DataMap = new Dictionary<string, string>()
            });
        }

        public void GetClientIP(string i_callbackPayload, Action<string, string> i_onSuccess, Action<GameBackendServiceException> i_onError) {
            i_onSuccess(i_callbackPayload, "127.0.0.1");
        }
    }
}
