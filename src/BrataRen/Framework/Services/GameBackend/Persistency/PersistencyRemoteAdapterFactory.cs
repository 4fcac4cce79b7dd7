/*
 * Returns a new GameSparks persistence adapter only for the exact, case-sensitive string
 * "Gamesparks". Any other type, null included, logs a mock notice and returns a new
 * MockPersistencyRemoteAdapter with an empty store.
 */
namespace BrataRen.Framework.Services.GameBackend.Persistency {
    public static class PersistencyRemoteAdapterFactory {
        public static IPersistencyRemoteAdapter GetPersistencyAdapter(string type = null) {
            if ("Gamesparks" == type) {
                return new GameSparksPersistencyRemoteAdapter();
            }

            GameBackendService.LogMock("[PersistencyRemoteAdapterFactory] Using the mock adapter for persistency remote adapter.");
            return new MockPersistencyRemoteAdapter();
        }
    }
}
