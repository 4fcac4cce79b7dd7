/*
 * Requests the current user's permission list from the Graph API at construction. On success, it
 * passes the names in response order to the success callback; on error, it calls failure. Each
 * entry's "status" is ignored, so declined permissions appear in the array just like granted ones.
 * The array has one element per entry in "data", and an empty list yields an empty array.
 */
using Facebook.MiniJSON;
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.SocialNetwork.Facebook
{
    
    public class Permissions
    {
        private readonly Action<string[]> _successCallback;
        private readonly Action _failureCallback;

        public Permissions(Action<string[]> success, Action failure)
        {
            _successCallback = success;
            _failureCallback = failure;
            FB.API("/me/permissions", HttpMethod.GET, Callback);
        }

        private void Callback(IGraphResult result)
        {
            if (result.Error == null)
            {
                string[] permissions = ReadPermissions(result);
                _successCallback(permissions);
            }
            else
            {
                _failureCallback();
            }
        }

        private string[] ReadPermissions(IGraphResult fbResult)
        {
            /**
             * "data": [
             * {
             *  "permission": "public_profile",
             *  "status": "granted"
             * },
             * {...
             * 
             * */
            IDictionary rawResult = (IDictionary)Json.Deserialize(fbResult.RawResult);
            IList rawData = (IList)rawResult["data"];

            string[] permissions = new string[rawData.Count];
            for (int i = 0; i < rawData.Count; i++)
            {
                IDictionary userData = (IDictionary)rawData[i];
                // The cast assumes every entry carries a string "permission" value.
                permissions[i] = (string)userData["permission"];
            }
            return permissions;
        }
    }
}
