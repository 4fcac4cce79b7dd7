// Part of the Facebook SDK stand-in (no Facebook API): the user that a test sets, and the record of the calls made.
// SetUser is the only way to a signed-in user; the graph calls ("/me", "me/friends", "/me/permissions",
// "<app id>/scores", "/me/scores") answer from the user set here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public static class FBStandIn
    {
        public class UserData
        {
            public string Id;
            public string Name;
            public List<string> Permissions = new List<string>();
            public Dictionary<string, string> Friends = new Dictionary<string, string>(); // id -> name
            public Dictionary<string, long> Scores = new Dictionary<string, long>();    // user id -> score
        }

        public class AppRequestData
        {
            public string Message;
            public List<string> To;
            public string Data;
            public string Title;
        }

        public static UserData User { get; private set; }
        public static readonly List<string> Calls = new List<string>();
        public static readonly List<AppRequestData> AppRequests = new List<AppRequestData>();

        /// <summary>Sets the user that the next login signs in (public_profile and user_friends if no permission is given).</summary>
        public static UserData SetUser(string id, string name, params string[] permissions)
        {
            User = new UserData { Id = id, Name = name };
            User.Permissions.AddRange(permissions.Length > 0 ? permissions : new[] { "public_profile", "user_friends" });
            return User;
        }

        public static void AddFriend(string id, string name, long score = 0)
        {
            User.Friends[id] = name;
            if (score > 0) User.Scores[id] = score;
        }

        /// <summary>Forgets the user and signs out; logins end as cancelled again.</summary>
        public static void Reset()
        {
            User = null;
            AccessToken.CurrentAccessToken = null;
            Calls.Clear();
            AppRequests.Clear();
        }

        /// <summary>The Facebook user id that an access token of this stand-in was given to (null for another token), as
        /// Facebook answers a server that checks a token.</summary>
        public static string UserIdOfToken(string token)
        {
            return token != null && token.StartsWith(TokenPrefix) ? token.Substring(TokenPrefix.Length) : null;
        }

        internal const string TokenPrefix = "standin-token-";

        internal static FBResult AnswerGraph(string query, HttpMethod method, IDictionary<string, string> formData)
        {
            if (!FB.IsInitialized) return FBResult.Fail("FB.Init has not been called");
            if (!FB.IsLoggedIn || User == null) return FBResult.Fail("OAuthException: An active access token must be used to query information about the current user.");

            string path = query.Split('?')[0].Trim('/');
            var me = new Dictionary<string, object> { { "id", User.Id }, { "name", User.Name } };

            if (path == "me" && method == HttpMethod.GET)
            {
                return FBResult.Ok(me);
            }
            if (path == "me/friends" && method == HttpMethod.GET)
            {
                if (!User.Permissions.Contains("user_friends")) return FBResult.Fail("OAuthException: user_friends permission missing");
                return FBResult.Ok(new Dictionary<string, object> { { "data", User.Friends.Select(f => (object)new Dictionary<string, object> { { "id", f.Key }, { "name", f.Value } }).ToList() } });
            }
            if (path == "me/permissions" && method == HttpMethod.GET)
            {
                return FBResult.Ok(new Dictionary<string, object> { { "data", User.Permissions.Select(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }).ToList() } });
            }
            if (path == "me/scores" && method == HttpMethod.POST)
            {
                string score;
                long value;
                if (formData == null || !formData.TryGetValue("score", out score) || !long.TryParse(score, out value)) return FBResult.Fail("GraphMethodException: score missing");
                User.Scores[User.Id] = value;
                return FBResult.Ok(new Dictionary<string, object> { { "success", true } });
            }
            if (path == FB.AppId + "/scores" && method == HttpMethod.GET)
            {
                var entries = new List<object>();
                foreach (KeyValuePair<string, long> s in User.Scores.OrderByDescending(s => s.Value))
                {
                    string name = s.Key == User.Id ? User.Name : User.Friends.TryGetValue(s.Key, out string n) ? n : s.Key;
                    entries.Add(new Dictionary<string, object> { { "score", s.Value }, { "user", new Dictionary<string, object> { { "id", s.Key }, { "name", name } } } });
                }
                return FBResult.Ok(new Dictionary<string, object> { { "data", entries } });
            }
            return FBResult.Fail("GraphMethodException: unsupported request " + method + " " + query);
        }
    }
}
