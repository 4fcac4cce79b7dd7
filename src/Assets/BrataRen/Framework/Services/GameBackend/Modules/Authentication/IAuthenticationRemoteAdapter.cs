using System;

namespace BrataRen.Framework.Services.GameBackend.Authentication
{
    /// <summary>
    /// Remote adapter of the Authentication module (GameSparks or mock).
    /// </summary>
    public interface IAuthenticationRemoteAdapter
    {
        bool IsAuthenticated { get; }

        void Authenticate(Action onSuccess, Action<GameBackendServiceException> onError);

        void IsPlayerActive(Action<bool, string> onSuccess, Action<GameBackendServiceException> onError);
    }
}
