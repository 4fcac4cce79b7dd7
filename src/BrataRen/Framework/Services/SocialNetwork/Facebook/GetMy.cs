using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;

namespace BrataRen.Framework.Services.SocialNetwork.Facebook
{
    internal class GetMe
    {
        private readonly Action _failureCallback;
        private readonly Action<FBUser> _successCallback;

        /// <summary>
        /// With i_detailed false, Graph's default fields are requested; with true, the explicit
        /// field list is requested. Either way only id and name are parsed.
        /// </summary>
        public GetMe(Action<FBUser> success, Action failure, bool i_detailed = false)
        {
            _successCallback = success;
            _failureCallback = failure;
            if (i_detailed == false)
            {
                FB.API("/me", HttpMethod.GET, Callback);
            }
            else
            {
                FB.API("/me?fields=id,cover,name,first_name,middle_name,last_name,age_range,link,gender,locale,picture,timezone,updated_time,verified,currency,installed,install_type,is_shared_login,email", HttpMethod.GET, Callback);
            }
        }

        private void Callback(IGraphResult fbResult)
        {
            IDictionary rawResult;
            if (fbResult.Error == null)
            {
                // Since we have told the result to be deserialized as a string-keyed JSON
                // structure, it is safe to do the cast as long as no exceptions occur on the
                // Facebook SDK side
                rawResult = (IDictionary)Json.Deserialize(fbResult.RawResult);
                // The full JSON is kept in RawData so callers can read the extra detailed fields
                // themselves.
                FBUser user = new FBUser { Id = (string) rawResult["id"], Name = (string) rawResult["name"], RawData =  fbResult.RawResult};
                _successCallback(user);
                return;
            }
            // A Graph error calls failure. A cast or missing-key exception above propagates
            // without calling either callback.
            _failureCallback();
        }
    }
}
