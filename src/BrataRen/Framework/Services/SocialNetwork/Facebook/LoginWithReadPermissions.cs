/*
 * Starts a read-permission login as soon as it is constructed and maps the result onto two
 * callbacks. Success requires both no error and the SDK reporting the user as logged in.
 */
using System;
using Facebook.Unity;

namespace BrataRen.Framework.Services.SocialNetwork.Facebook
{
    public class LoginWithReadPermissions
    {
        private readonly Action _failureCallback;
        private readonly Action _successCallback;

        public LoginWithReadPermissions(string[] scope, Action success, Action failure)
        {
            _successCallback = success;
            _failureCallback = failure;
            FB.LogInWithReadPermissions(scope, AuthCallback);
        }

        private void AuthCallback(ILoginResult result)
        {
            // A cancelled login calls neither callback, so callers get no notification when the
            // user cancels.
            if (!result.Cancelled)
            {
                if (result.Error == null && FB.IsLoggedIn)
                {
                    _successCallback();
                }
                else
                {
                    _failureCallback();
                }
            }
        }
    }
}
