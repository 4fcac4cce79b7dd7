using System;
using System.Collections.Generic;
using Facebook.Unity;
using BrataRen.Framework.Core;
using SimpleFacebook;

namespace BrataRen.Framework.Services.SocialNetwork.Facebook
{
    // Pushing their SDK to its max: https://developers.facebook.com/docs/facebook-login/using-login-with-games/
    public class ScoreImplementation
    {
        /// <summary>
        /// Compared in IsStillValid against the difference of two TimeUtils.GetTime() readings. An
        /// entry stamped at 1000 is still valid at 4599 and expired at 4600, since 4600 - 1000 =
        /// 3600 is not below the limit.
        /// </summary>
        private const long SCORE_CACHE_EXPIRATION_DURATION = 1 * 60 * 60; //1 hour in seconds

        /// <summary>
        /// Keyed by user id. Entries are overwritten or left to expire, never removed.
        /// </summary>
        private readonly Dictionary<string, ScoreCache> _scoreCache = new Dictionary<string, ScoreCache>();

        public void WarmupCache(IFacebook fb)
        {
            // The result is discarded. The only effect is that the cache gets filled when any
            // friend's entry, or the current user's, is missing or stale.
            GetScoredFriends(fb, true, (a) => { }, () => { });
        }

        public void SetScore(long score, Action successCallback, Action failureCallback)
        {
            // If FB is not initialized, SetScore sends nothing and neither callback runs. On
            // success, the cache is updated before the caller's callback, then the IFacebook
            // service is told to refresh. A score of 0 or below is not cached.
            new SetScore(score, () =>
            {
                //Update our cache
                UpdateCache(AccessToken.CurrentAccessToken.UserId, score);
                
                    //Trigger the callback
                successCallback();

                ServiceLocator.Instance.GetService<IFacebook>().UpdateFBScore();

            }, failureCallback);
        }
        
        public void GetMyScore(Action<long> successCallback, Action failureCallback)
        {
            //We need data, if our cache is still warm, use it
            ScoreCache cached = GetCached(AccessToken.CurrentAccessToken.UserId);
            // A fresh entry answers immediately, with no network request.
            if (cached != null)
            {
                successCallback(cached.Score);
                return;
            }
            
            //Get me the scores from the server
            new GetScores(results =>
            {
                //Update our cache
                UpdateCachesFromDictionary(results);
                
                //Do we have data about me?
                if (results.ContainsKey(AccessToken.CurrentAccessToken.UserId))
                {
                    //Yes, send it over
                    long score = results[AccessToken.CurrentAccessToken.UserId];
                    // Refreshes the timestamp of the entry just written by
                    // UpdateCachesFromDictionary.
                    UpdateCache(AccessToken.CurrentAccessToken.UserId, score);
                    successCallback(score);
                }
                else
                {
                    //No, trigger error
                    failureCallback();
                }
            }, failureCallback);
        }
        
        /// <summary>
        /// Same flow as GetMyScore, but for any user id.
        /// </summary>
        public void GetScore(string facebookId, Action<long> successCallback, Action failureCallback)
        {
            ScoreCache cached = GetCached(facebookId);
            if (cached != null)
            {
                successCallback(cached.Score);
                return;
            }
            
            new GetScores(results =>
            {
                //Update our cache
                UpdateCachesFromDictionary(results);
                
                // A present score of 0 is still passed to the caller but is not cached, so the
                // next call for this id fetches again.
                if (results.ContainsKey(facebookId))
                {
                    long score = results[facebookId];
                    UpdateCache(facebookId, score);
                    successCallback(score);
                }
                else
                {
                    failureCallback();
                }
            }, failureCallback);
        }
        
        // Retrieve scores for all friendsand sorts
        public void GetScoredFriends(IFacebook fbProvider, bool includeSelf, Action<ScoredFBUser[]> successCallback, Action failureCallback)
        {
            // Stays true only if the loop below finds a fresh entry for every user.
            bool gotValidCache = true;

            FBUser[] friends = fbProvider.GetFriends();

            // A null friend list is treated as empty. With includeSelf false, the loop then finds
            // nothing and an empty array is returned without a request.
            if (friends == null)
            {
                friends = new FBUser[0];
            }

            List<ScoredFBUser> res = new List<ScoredFBUser>();
            
            //Increment array with our own infor
            if (includeSelf && fbProvider.GetMe() != null)
            {
                // The current user is appended last: 3 friends become a 4-element array with self
                // at index 3.
                FBUser[] newFriends = new FBUser[friends.Length + 1];
                for (int i = 0; i < friends.Length; i++)
                {
                    newFriends[i] = friends[i];
                }

                newFriends[newFriends.Length - 1] = fbProvider.GetMe();

                friends = newFriends;
            }
            
            // One missing or expired entry stops the scan and forces a full reload, so partial
            // cache hits are never mixed with fetched data.
            for (int i = 0; i < friends.Length; i++)
            {
                ScoreCache cached = GetCached(friends[i].Id);
                if (cached != null)
                {
                    ScoredFBUser scoredUser = new ScoredFBUser();
                    scoredUser.Id = friends[i].Id;
                    scoredUser.Name = friends[i].Name;
                    scoredUser.Score = cached.Score;
                    res.Add(scoredUser);
                }
                else
                {
                    gotValidCache = false;
                    break;
                }
            }

            if (gotValidCache)
            {
                res.Sort(new ScoreComparer());
                successCallback(res.ToArray());
                return;
            }
            
            //Scores were not cached, reload
            res.Clear();

            // Only users in the friends array appear in the result. Fetched ids outside it are
            // dropped, and friends with no fetched score are left out.
            new GetScores(results =>
            {
                //Update our cache
                UpdateCachesFromDictionary(results);
                
                
                foreach (KeyValuePair<string,long> result in results)
                {
                    string id = result.Key;
                    long score = result.Value;

                    ScoredFBUser scoredUser = null;
                    // Linear search per result, so the cost grows as results times friends.
                    for (int i = 0; i < friends.Length; i++)
                    {
                        if (friends[i].Id == id)
                        {
                            scoredUser = new ScoredFBUser()
                            {
                                Id = friends[i].Id,
                                Name = friends[i].Name,
                            };
                            break;
                        }
                    }

                    if (scoredUser != null)
                    {
                        scoredUser.Score = score;
                        res.Add(scoredUser);
                    }
                }
                
                res.Sort(new ScoreComparer());
                successCallback(res.ToArray());
            }, failureCallback);
        }
        
        
        /// <summary>
        /// Sorts by descending score, ties compare equal. List.Sort is not stable, so the order
        /// among tied users is not fixed.
        /// </summary>
        class ScoreComparer : IComparer<ScoredFBUser>
        {
            public int Compare(ScoredFBUser x, ScoredFBUser y)
            {
                if (x.Score > y.Score)
                {
                    return -1;
                }

                if (y.Score > x.Score)
                {
                    return 1;
                }

                return 0;
            }
        }

        private void UpdateCachesFromDictionary(Dictionary<string, long> scores)
        {
            foreach (KeyValuePair<string,long> kv in scores)
            {
                // Non-positive scores are skipped, matching the rule in UpdateCache.
                if (kv.Value > 0)
                {
                    UpdateCache(kv.Key, kv.Value);
                }
            }
        }
        
        private void UpdateCache(string userId, long score)
        {
            //As per Facebook's documentation, scores below 0 are invalid
            if (score > 0)
            {
                // An existing entry is changed in place, which also restarts its expiry window.
                if (_scoreCache.ContainsKey(userId))
                {
                    _scoreCache[userId].Score = score;
                    _scoreCache[userId].Timestamp = TimeUtils.GetTime();
                }
                else
                {
                    ScoreCache newCache = new ScoreCache()
                    {
                        Score = score,
                        Timestamp = TimeUtils.GetTime()
                    };
                
                    _scoreCache.Add(userId, newCache);
                }
            }
        }

        // Return a cached score if it's still valid
        private ScoreCache GetCached(string userId)
        {
            // Expired entries stay in the dictionary but read as a miss.
            ScoreCache returnedValue = null;

            if (_scoreCache.ContainsKey(userId))
            {
                if (IsStillValid(_scoreCache[userId]))
                {
                    returnedValue = _scoreCache[userId];
                }
            }

            return returnedValue;
        }

        private bool IsStillValid(ScoreCache cachedScore)
        {
            // Strict less-than: an entry exactly SCORE_CACHE_EXPIRATION_DURATION old counts as
            // expired.
            return TimeUtils.GetTime() - cachedScore.Timestamp < SCORE_CACHE_EXPIRATION_DURATION;
        }

        /// <summary>
        /// Mutable so UpdateCache can refresh score and timestamp without replacing the entry.
        /// </summary>
        class ScoreCache
        {
            public long Score;
            public long Timestamp;
        }
    }
    
    //Facebook GRAPH API wrapper
    class SetScore
    {
        private readonly Action _successCallback;
        private readonly Action _failureCallback;
        
        public SetScore(long score, Action successCallback, Action failureCallback)
        {
            _successCallback = successCallback;
            _failureCallback = failureCallback;
            
            if (FB.IsInitialized)
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    {"score", score.ToString()}
                };
                
                // The request is asynchronous. Callback runs later and picks the success or
                // failure path solely by whether result.Error is null.
                FB.API("/me/scores", HttpMethod.POST, Callback, parameters);
            }
        }
        
        void Callback(IGraphResult result)
        {
            if (result.Error == null)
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
