/*
 * Extension methods that forward picture requests to the fbPicture helper of an IFacebook
 * provider, so every overload shares that helper's cache. GetMyPicture uses the current access
 * token's user id. The FBUser overload resolves IFacebook from ServiceLocator.
 */
using System;
using UnityEngine;
using Facebook.Unity;

namespace BrataRen.Framework.Services.SocialNetwork.Facebook
{
    public static class PictureExtensions
    {
        public static void GetMyPicture(this IFacebook fbProvider, Action<Texture2D> successCallback, Action failureCallback)
        {
            fbProvider.fbPicture.GetPicture(AccessToken.CurrentAccessToken.UserId, successCallback, failureCallback);
        }

        public static void GetPicture(this IFacebook fbProvider, string facebookId, Action<Texture2D> successCallback, Action failureCallback)
        {
            fbProvider.fbPicture.GetPicture(facebookId, successCallback, failureCallback);
        }

        /// <summary>
        /// Needs an IFacebook registered with ServiceLocator.Instance before it is called.
        /// </summary>
        public static void GetPicture(this FBUser fbUser, Action<Texture2D> successCallback, Action failureCallback)
        {
            GetPicture(ServiceLocator.Instance.GetService<IFacebook>(), fbUser.Id, successCallback, failureCallback);
        }
    }
}
