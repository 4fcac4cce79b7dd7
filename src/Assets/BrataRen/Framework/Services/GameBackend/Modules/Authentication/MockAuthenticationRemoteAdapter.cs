/*
 * Adapter that contacts no backend: Authenticate sets its flag and calls onSuccess synchronously,
 * never onError, and IsPlayerActive always reports an active player with no reason.
 */
using System;

namespace BrataRen.Framework.Services.GameBackend.Authentication
{
	class MockAuthenticationRemoteAdapter : IAuthenticationRemoteAdapter
	{
        private bool _isAuthenticated;

        public bool IsAuthenticated
        {
            get
            {
                return _isAuthenticated;
            }
        }

        public void Authenticate(Action onSuccess, Action<GameBackendServiceException> onError)
		{
            _isAuthenticated = true;
            onSuccess();
		}

		public void IsPlayerActive(Action<bool, string> onSuccess, Action<GameBackendServiceException> onError)
		{
			onSuccess(true, null);
		}
	}
}
