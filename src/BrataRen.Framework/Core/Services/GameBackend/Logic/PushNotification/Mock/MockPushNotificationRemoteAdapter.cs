using BrataRen.Framework.Logger;
using System;

namespace BrataRen.Framework.Services.GameBackend.PushNotification.Mock
{
    /// <summary>
    /// Mock class for the local simulation logic of the PushNotification module.
    /// </summary>
    public class MockPushNotificationRemoteAdapter : IPushNotificationRemoteAdapter
    {
        /// <summary>
        /// RegisterClient always succeeds at once and hands back this constant. i_pushId is
        /// ignored, which lets callers be exercised without a backend.
        /// </summary>
        public const string RegistrationId = "MockRegistrationIdFromClient";
        /// <summary>
        /// Client registration
        /// </summary>
        /// <param name="i_pushId">Client pushId</param>
        /// <param name="i_onSuccess">Success callback containing the registration ID on success</param>
        /// <param name="i_onError">Error callback containing the error on failure</param>
        public void RegisterClient(string i_pushId, Action<string> i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            i_onSuccess(RegistrationId);
        }

    }
}
