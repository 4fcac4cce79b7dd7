using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Services.Instogram.RestApi;
using BrataRen.Framework.Services.User;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.Framework.Services.Instogram
{
    /// <summary>
    /// Moderation: reports other players (each player once; the reported ids are kept in PlayerPrefs),
    /// reads the player's own state at start and tells Instogram when the player has seen a report or ban notice.
    /// </summary>
    public class InstogramService : IInstogramService
    {
        private const string REPORTED_USERS_PREF = "instogram_reported_users";

        private IInstogramAdapter adapter;
        private HashSet<string> reportedUsers;
        private UserStateData userState;

        public void Awake()
        {
            adapter = new InstogramAdapter();
            string json = PlayerPrefs.GetString(REPORTED_USERS_PREF, null);
            reportedUsers = string.IsNullOrEmpty(json) ? new HashSet<string>() : new HashSet<string>(JsonConvert.DeserializeObject<List<string>>(json));
        }

        public async void Start()
        {
            UserStateRequest request = fillRequest(new UserStateRequest());
            if (request == null)
                return;
            try
            {
                UserStateResponse response = await adapter.GetUserStateAsync(request);
                if (response != null && response.Validate())
                    userState = response.ToUserStateData();
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[Instogram] Could not read the user state: " + ex.Message);
            }
        }

        public void Destroy()
        {
        }

        public ReportReason[] GetReportReasons()
        {
            string[] ids = InstogramServiceConsts.Config.REPORT_REASON_IDS;
            ReportReason[] reasons = new ReportReason[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                reasons[i] = new ReportReason(ids[i], ids[i]);
            }
            return reasons;
        }

        public bool CanReport(string i_userID)
        {
            return !string.IsNullOrEmpty(i_userID) && !reportedUsers.Contains(i_userID);
        }

        public async void SubmitReport(string i_reportedUserID, ReportReason i_reason, string i_language)
        {
            if (!CanReport(i_reportedUserID) || i_reason == null)
                return;

            reportedUsers.Add(i_reportedUserID);
            PlayerPrefs.SetString(REPORTED_USERS_PREF, JsonConvert.SerializeObject(new List<string>(reportedUsers)));
            PlayerPrefs.Save();

            ReportUserRequest request = fillRequest(new ReportUserRequest());
            if (request == null)
                return;
            request.ReportedUserID = i_reportedUserID;
            request.Reason = i_reason;
            request.Language = i_language;
            await send(() => adapter.SubmitReportAsync(request), "report");
        }

        public async void SetUserInformed()
        {
            UserInformedRequest request = fillRequest(new UserInformedRequest());
            if (request == null)
                return;
            request.IncidentTag = userState?.incidentTag;
            if (userState != null)
                userState.informed = true;
            await send(() => adapter.SetUserInformedAsync(request), "user informed");
        }

        public UserStateData GetUserState()
        {
            return userState;
        }

        private static T fillRequest<T>(T i_request) where T : GGRESTBaseRequest
        {
            IUserService userService = ServiceLocator.Instance.GetService<IUserService>();
            if (userService == null)
                return null;
            i_request.AppID = GGApp.AppID;
            i_request.AppVersion = GGApp.AppVersion;
            i_request.Platform = GGApp.PlatformStr;
            i_request.SDKVersion = "1.0.0";
            i_request.UserID = userService.GetUserID();
            return i_request;
        }

        private static async Task send<T>(Func<Task<T>> i_call, string i_what) where T : GGRESTBaseResponse
        {
            try
            {
                T response = await i_call();
                if (response == null || !response.Validate())
                    Debug.LogWarning("[Instogram] The " + i_what + " call was not accepted");
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[Instogram] The " + i_what + " call failed: " + ex.Message);
            }
        }
    }
}
