using System;

namespace BrataRen.Framework.Services.GameBackend.LiveEvent {
    /// <summary>
    /// Remote adapter of the LiveEvent module (GameSparks or mock).
    /// </summary>
    public interface ILiveEventRemoteAdapter {
        void GetLiveEvent(string i_id, Action<LiveEventRO> onSuccess, Action<GameBackendServiceException> onError);

        void GetActiveLiveEvent(Action<LiveEventRO> onSuccess, Action<GameBackendServiceException> onError);

        void IsLiveEventActive(string i_id, Action<bool> onSuccess, Action<GameBackendServiceException> onError);
    }
}
