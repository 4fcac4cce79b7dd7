/*
 * Extension methods that forward score calls to the provider's fbScore helper. GetScoredFriends
 * also passes the provider itself along. The FBUser overload resolves IFacebook from
 * ServiceLocator and queries that user's Id, so it needs the service to be registered before it is
 * called.
 */
using System;
using Facebook.Unity;
using Facebook.MiniJSON;
using UnityEngine;

namespace BrataRen.Framework.Services.SocialNetwork.Facebook
{
    public static class ScoreExtensions
    {
        public static void SetScore(this IFacebook fbProvider, long score, Action successCallback, Action failureCallback)
        {
            fbProvider.fbScore.SetScore(score, successCallback, failureCallback);
        }

        public static void GetScore(this IFacebook fbProvider, string facebookId, Action<long> successCallback, Action failureCallback)
        {
            fbProvider.fbScore.GetScore(facebookId, successCallback, failureCallback);
        }

        /// <summary>
        /// includeSelf and both callbacks are passed through unchanged. Filtering and scoring
        /// happen inside fbScore.
        /// </summary>
        public static void GetScoredFriends(this IFacebook fbProvider, bool includeSelf, Action<ScoredFBUser[]> successCallback, Action failureCallback)
        {
            fbProvider.fbScore.GetScoredFriends(fbProvider, includeSelf, successCallback, failureCallback);
        }

        public static void GetMyScore(this IFacebook fbProvider, Action<long> successCallback, Action failureCallback)
        {
            fbProvider.fbScore.GetMyScore(successCallback, failureCallback);
        }

        /// <summary>
        /// Equivalent to calling GetScore on the located IFacebook with fbUser.Id.
        /// </summary>
        public static void GetScore(this FBUser fbUser, Action<long> successCallback, Action failureCallback)
        {
            GetScore(ServiceLocator.Instance.GetService<IFacebook>(), fbUser.Id, successCallback, failureCallback);
        }
    }
}
