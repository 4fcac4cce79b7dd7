/*
 * Returns the GameSparks adapter only for the exact, case-sensitive string "Gamesparks". Any other
 * value, null included, logs a mock notice and returns a new mock adapter.
 */
namespace BrataRen.Framework.Services.GameBackend.Common {
    public static class CommonRemoteAdapterFactory {
        public static ICommonRemoteAdapter GetCommonServiceAdapter(string type = null) {
            if ("Gamesparks" == type) {
                return new GameSparksCommonRemoteAdapter();
            }

            GameBackendService.LogMock("[CommonRemoteAdapterFactory] Using the mock adapter for the Common Remote Adapter.");
            return new MockCommonRemoteAdapter();
        }
    }
}
