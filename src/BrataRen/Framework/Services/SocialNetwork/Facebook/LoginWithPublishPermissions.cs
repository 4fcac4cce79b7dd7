/*
 * Starts a publish-permission login as soon as it is constructed. The callback calls success only
 * when there is no error and the SDK reports the user as logged in. Any other outcome calls
 * failure. Unlike the read-permission login, a cancelled result is not checked separately.
 */
using System;
using Facebook.Unity;

namespace BrataRen.Framework.Services.SocialNetwork.Facebook
{
    public class LoginWithPublishPermissions
    {
        private readonly Action _failureCallback;
        private readonly Action _successCallback;

        public LoginWithPublishPermissions(string[] scope, Action success, Action failure)
        {
            _successCallback = success;
            _failureCallback = failure;
            FB.LogInWithPublishPermissions(scope, AuthCallback);
        }

        private void AuthCallback(ILoginResult result)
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
