/*
 * Chooses the authentication adapter: only the exact, case-sensitive string Gamesparks gives the
 * GameSparks adapter, and any other value, including null, logs a notice and gives the mock.
 */
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services.GameBackend.Authentication
{
    internal static class AuthenticationRemoteAdapterFactory
    {
        public static IAuthenticationRemoteAdapter GetAuthenticationAdapter(string type = null)
        {
            if ("Gamesparks" == type)
            {
                return new GameSparksAuthenticationRemoteAdapter();
            }
            else
            {
                GameBackendService.LogMock("[AuthenticationRemoteAdapterFactory] Using the mock adapter for authentication.");
                return new MockAuthenticationRemoteAdapter();
            }
        }
    }
}
