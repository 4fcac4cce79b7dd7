/*
 * Keeps an in-memory cache of profile picture textures keyed by Facebook id. GetPicture answers
 * synchronously from an entry that has not expired. Otherwise it starts a GetPicture download,
 * whose success stores the texture with a timestamp before passing it on. Failures are not cached,
 * so the next request tries again. Two requests for the same uncached id each start their own
 * download, and the later result overwrites the entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services.SocialNetwork.Facebook
{
    public class PictureImplementation
    {
        private class TextureCache
        {
            public Texture2D Texture;
            public long Timestamp;
        }

        /// <summary>
        /// Compared against differences of TimeUtils.GetTime values, so it uses the same unit as
        /// that clock.
        /// </summary>
        private const long PICTURE_CACHE_EXPIRATION_DURATION = 3600;

        /// <summary>
        /// Expired entries stay in the dictionary until a new download overwrites them, and nothing
        /// ever removes them.
        /// </summary>
        private readonly Dictionary<string, TextureCache> _pictureCache = new Dictionary<string, TextureCache>();

        /// <summary>
        /// Uses no-op callbacks, so the only effect is filling the cache for each id.
        /// </summary>
        public void WarmupCache(string[] facebookIds)
        {
            for (int i = 0; i < facebookIds.Length; i++)
            {
                GetPicture(facebookIds[i], delegate { }, delegate { });
            }
        }

        public void GetPicture(string facebookId, Action<Texture2D> successCallback, Action failureCallback)
        {
            TextureCache textureCache = GetCached(facebookId);
            if (textureCache != null)
            {
                successCallback(textureCache.Texture);
                return;
            }

            new GetPicture(facebookId, delegate (Texture2D picture)
            {
                UpdateCache(facebookId, picture);
                successCallback(picture);
            },
            failureCallback);
        }

        /// <summary>
        /// An existing entry object is updated in place. A new entry is added only for an id seen
        /// for the first time.
        /// </summary>
        private void UpdateCache(string userId, Texture2D texture)
        {
            // cache the texture
            if (_pictureCache.ContainsKey(userId))
            {
                _pictureCache[userId].Texture = texture;
                _pictureCache[userId].Timestamp = TimeUtils.GetTime();
            }
            else
            {
                TextureCache cache = new TextureCache
                {
                    Texture = texture,
                    Timestamp = TimeUtils.GetTime()
                };
                _pictureCache.Add(userId, cache);
            }
        }

        private TextureCache GetCached(string userId)
        {
            // retrieve cached texture
            TextureCache result = null;
            if (_pictureCache.ContainsKey(userId) && IsStillValid(_pictureCache[userId]))
            {
                result = _pictureCache[userId];
            }
            return result;
        }

        /// <summary>
        /// Valid while the age is strictly below the limit. For an entry stored at time T, a call
        /// at T + 3599 gives 3599 &lt; 3600 and returns true, while a call at T + 3600 returns
        /// false.
        /// </summary>
        private bool IsStillValid(TextureCache cachedTexture)
        {
            bool result = false;

            // check timestamp for cached texture
            result = TimeUtils.GetTime() - cachedTexture.Timestamp < PICTURE_CACHE_EXPIRATION_DURATION;

            return result;
        }
    }
}
