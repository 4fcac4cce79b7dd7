using System;

namespace BrataRen.Framework.Services.GameBackend.PushNotification
{
    /// <summary>
    /// Remote adapter of the PushNotification module (GameSparks or mock).
    /// </summary>
    public interface IPushNotificationRemoteAdapter
    {
        void RegisterClient(string i_pushId, Action<string> i_onSuccess, Action<GameBackendServiceException> i_onError);
    }
}
