/*
 * Picks the social adapter from a type string. The exact, case-sensitive "Gamesparks" returns a
 * GameSparksMDSocialRemoteAdapter. Anything else, including null or a different casing such as
 * "GameSparks", logs a mock notice and returns a new MockMDSocialRemoteAdapter. Every call creates
 * a new instance.
 */
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.Persistency;
using BrataRen.MergeDragons;

namespace BrataRen.Framework.Services.GameBackend.LiveEvent {
    public static class MDSocialRemoteAdapterFactory {
        public static IMDSocialRemoteAdapter GetMDSocialRemoteAdapter(string type = null) {
            if ("Gamesparks" == type) {
                return new GameSparksMDSocialRemoteAdapter();
            }

            GameBackendService.LogMock("[MDSocialRemoteAdapterFactory] Using the mock adapter for the Merge Dragons Social Module.");
            return new MockMDSocialRemoteAdapter();
        }
    }
}
