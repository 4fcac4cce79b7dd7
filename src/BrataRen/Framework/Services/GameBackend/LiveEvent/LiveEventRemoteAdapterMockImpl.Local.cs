using System;

namespace BrataRen.Framework.Services.GameBackend.LiveEvent {
    /// <summary>
    /// The mock adapter's answers: the mock backend runs no live events, so none is found or active.
    /// </summary>
    public partial class LiveEventRemoteAdapterMockImpl {
        public void GetLiveEvent(string i_id, Action<LiveEventRO> onSuccess, Action<GameBackendServiceException> onError) {
            onError(new GameBackendServiceException("Cannot get live event data. The mock backend has no live event with id " + i_id));
        }

        public void GetActiveLiveEvent(Action<LiveEventRO> onSuccess, Action<GameBackendServiceException> onError) {
            onError(new GameBackendServiceException("Cannot get active live event data. The mock backend has no active live event"));
        }

        public void IsLiveEventActive(string i_id, Action<bool> onSuccess, Action<GameBackendServiceException> onError) {
            onSuccess(false);
        }
    }
}
