using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;

namespace BrataRen.Framework.Services.SocialNetwork.Facebook
{
    /// <summary>
    /// Sends the request from the constructor. A Graph error calls the failure callback; otherwise
    /// the success callback receives the parsed list.
    /// </summary>
    internal class GetFriends
    {

        private readonly Action _failureCallback;
        private readonly Action<FBUser[]> _successCallback;

        public GetFriends(Action<FBUser[]> success, Action failure)
        {
            _successCallback = success;
            _failureCallback = failure;
            FB.API("me/friends", HttpMethod.GET, Callback);
        }

        private void Callback(IGraphResult fbResult)
        {
            if (fbResult.Error == null)
            {
                // Since we have told the result to be deserialized as a string-keyed JSON
                // structure, it is safe to do the cast as long as no exceptions occur on the
                // Facebook SDK side.
                IDictionary rawResult = (IDictionary)Json.Deserialize(fbResult.RawResult);
                // No exceptions occurred on the Facebook SDK side, so cast should work out
                // fine; but the cast will fail if for some reason "data" was not included
                // in the result.
                IList rawData = (IList)rawResult["data"];

                // Only id and name are read from each entry, and only the "data" array of this
                // response is used. RawData stays null.
                FBUser[] friends = new FBUser[rawData.Count];
                for (int i = 0; i < rawData.Count; i++)
                {
                    IDictionary userData = (IDictionary)rawData[i];
                    friends[i] = new FBUser
                    {
                        Id = (string)userData["id"],
                        Name = (string)userData["name"]
                    };
                }
                _successCallback(friends);
                return;
            }
            // Reached only on a Graph error. A parsing exception above propagates instead, and
            // neither callback runs.
            _failureCallback();
        }
    }
}
