/*
 * Chooses the live event adapter by type. Only the exact string "Gamesparks" yields the GameSparks
 * adapter. Any other value, null included, logs a mock notice and returns a new
 * LiveEventRemoteAdapterMockImpl on every call.
 */
namespace BrataRen.Framework.Services.GameBackend.LiveEvent {
    public static class LiveEventRemoteAdapterFactory {
        public static ILiveEventRemoteAdapter GetLiveEventBakendServiceAdapter(string type = null) {
            if ("Gamesparks" == type) {
                return new GameSparksLiveEventRemoteAdapter();
            }

            GameBackendService.LogMock("[LiveEventRemoteAdapterFactory] Using the mock adapter for the live event.");
            return new LiveEventRemoteAdapterMockImpl();
        }
    }

    public partial class LiveEventRemoteAdapterMockImpl : ILiveEventRemoteAdapter {
    }
}
