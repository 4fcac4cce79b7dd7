// Stand-in for Facebook.Unity.FB, the entry point of the Facebook SDK for Unity. No Facebook server is reached:
// Init succeeds; a login ends as cancelled unless a test's own call (FBStandIn.SetUser) has set a user, and the
// graph calls then answer from that user's data (FBStandIn). Every call is logged and recorded in FBStandIn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
        public static string AppId { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            AppId = Environment.GetEnvironmentVariable("FACEBOOK_APP_ID") ?? "0";
            IsInitialized = true;
            Debug.Log("[Facebook stand-in] Init, app id " + AppId);
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn("read", permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn("publish", permissions, callback);
        }

        static void LogIn(string kind, IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            FBStandIn.Calls.Add("login/" + kind + ":" + string.Join(",", permissions ?? new string[0]));
            FBResult result;
            if (!IsInitialized)
            {
                result = FBResult.Fail("FB.Init has not been called");
            }
            else if (FBStandIn.User == null)
            {
                result = FBResult.Cancel();
            }
            else
            {
                FBStandIn.UserData user = FBStandIn.User;
                AccessToken.CurrentAccessToken = new AccessToken(FBStandIn.TokenPrefix + user.Id, user.Id, DateTime.UtcNow.AddDays(60), user.Permissions);
                result = FBResult.Ok(new Dictionary<string, object> { { "user_id", user.Id }, { "access_token", AccessToken.CurrentAccessToken.TokenString } });
            }
            Debug.Log("[Facebook stand-in] LogIn (" + kind + "): " + (result.Cancelled ? "cancelled" : result.Error ?? "user " + AccessToken.CurrentAccessToken.UserId));
            if (callback != null) callback(result);
        }

        public static void LogOut()
        {
            FBStandIn.Calls.Add("logout");
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            FBStandIn.Calls.Add(method + " " + query);
            FBResult result = FBStandIn.AnswerGraph(query, method, formData);
            Debug.Log("[Facebook stand-in] " + method + " " + query + " -> " + (result.Error ?? result.RawResult));
            if (callback != null) callback(result);
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            FBStandIn.AppRequests.Add(new FBStandIn.AppRequestData { Message = message, To = to == null ? new List<string>() : to.ToList(), Data = data, Title = title });
            FBResult result;
            List<string> recipients = to == null ? new List<string>() : to.Where(id => excludeIds == null || !excludeIds.Contains(id)).ToList();
            if (!IsLoggedIn || recipients.Count == 0)
            {
                result = FBResult.Cancel(); // nobody signed in, or no friend picked in the dialog
            }
            else
            {
                string requestId = "standin-request-" + FBStandIn.AppRequests.Count;
                result = FBResult.Ok(new Dictionary<string, object> { { "request", requestId }, { "to", string.Join(",", recipients) } });
                result.To = recipients;
            }
            Debug.Log("[Facebook stand-in] AppRequest '" + message + "' -> " + (result.Cancelled ? "cancelled" : string.Join(",", recipients)));
            if (callback != null) callback(result);
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                FBStandIn.Calls.Add("appinvite " + appLinkUrl);
                Debug.Log("[Facebook stand-in] AppInvite " + appLinkUrl + " -> cancelled");
                if (callback != null) callback(FBResult.Cancel());
            }
        }
    }
}
