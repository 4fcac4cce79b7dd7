/*
 * Downloads a user's profile picture at 200x200 through a coroutine attached by SceneAttachment,
 * then reports the texture or a failure. The base URL is the MD_FACEBOOK_GRAPH_URL environment
 * variable when it is set, otherwise the public Graph host.
 */
using System;
using System.Collections;
using UnityEngine;
using BrataRen.Framework.SceneAttach;

namespace BrataRen.Framework.Services.SocialNetwork.Facebook
{
    internal class GetPicture
    {

        private const int PIC_SIZE = 200;

        private readonly Action _failureCallback;
        private readonly Action<Texture2D> _successCallback;

        public GetPicture(string facebookId, Action<Texture2D> successCallback, Action failureCallback)
        {
            _successCallback = successCallback;
            _failureCallback = failureCallback;
            string graph = System.Environment.GetEnvironmentVariable("MD_FACEBOOK_GRAPH_URL");
            SceneAttachment.AttachCoroutine(WaitForPicture(new WWW((string.IsNullOrEmpty(graph) ? "https://graph.facebook.com" : graph.TrimEnd('/')) + "/" + facebookId + "/picture?width=" + PIC_SIZE + "&height=" + PIC_SIZE)));
        }

        private IEnumerator WaitForPicture(WWW www)
        {
            yield return www;
            if (www.error != null)
            {
                _failureCallback();
                yield break;
            }

            // An unnamed 8x8 texture counts as a failed load and takes the failure path, for the
            // reason given in the note below.
            if ((bool)www.texture && www.texture.name == string.Empty && www.texture.height == 8 && www.texture.width == 8)
            {
                // The image failed to load, likely a permission issue where it is a private image instead of a public one?
                _failureCallback();
            }
            else if (www.texture != null)
            {
                _successCallback(www.texture);
            }
        }
    }
}
