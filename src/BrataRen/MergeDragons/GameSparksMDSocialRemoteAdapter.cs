using System;
using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// The Merge Dragons social module over GameSparks: each call is the LogEvent "ADHOC_mdSocial&lt;Operation&gt;"
    /// with the request as JSON in the attribute "requestData"; the answer is read from result.data.responseData,
    /// with result.status and result.type (as GGSocialFriendsService does for EnableSocialModuleForPlayer).
    /// </summary>
    public class GameSparksMDSocialRemoteAdapter : IMDSocialRemoteAdapter
    {
        private const string EVENT_KEY_PREFIX = "ADHOC_mdSocial";

        // General
        public void EnableSocialModuleForPlayer(EnableSocialModuleForPlayerRequest i_request) { send("EnableSocialModuleForPlayer", i_request, i_request.SuccessCallback); }

        // Profile
        public void GetPlayerProfileByID(GetPlayerProfileByIDGBSRequest i_request) { send("GetPlayerProfileByID", i_request, i_request.SuccessCallback); }
        public void GetPlayerProfileByIDList(GetPlayerProfileByIDListGBSRequest i_request) { send("GetPlayerProfileByIDList", i_request, i_request.SuccessCallback); }
        public void GetPlayerProfileByTag(GetPlayerProfileByTagGBSRequest i_request) { send("GetPlayerProfileByTag", i_request, i_request.SuccessCallback); }
        public void UpdatePlayerProfileCampName(UpdatePlayerProfileCampNameRequest i_request) { send("UpdatePlayerProfileCampName", i_request, i_request.SuccessCallback); }
        public void UpdatePlayerProfilePictureURL(UpdatePlayerProfilePictureURLRequest i_request) { send("UpdatePlayerProfilePictureURL", i_request, i_request.SuccessCallback); }
        public void UpdatePlayerProfileCampData(UpdatePlayerProfileCampDataRequest i_request) { send("UpdatePlayerProfileCampData", i_request, i_request.SuccessCallback); }
        public void UpdatePlayerMetaProfile(UpdatePlayerMetaProfileRequest i_request) { send("UpdatePlayerMetaProfile", i_request, i_request.SuccessCallback); }
        public void GetPlayerCampData(GetPlayerCampDataRequest i_request) { send("GetPlayerCampData", i_request, i_request.SuccessCallback); }

        // Friends & Blocks
        public void AddPlayerAsFriend(AddPlayerAsFriendRequest i_request) { send("AddPlayerAsFriend", i_request, i_request.SuccessCallback); }
        public void SendFriendRequest(SendFriendRequestRequest i_request) { send("SendFriendRequest", i_request, i_request.SuccessCallback); }
        public void RespondFriendRequest(RespondFriendRequestRequest i_request) { send("RespondFriendRequest", i_request, i_request.SuccessCallback); }
        public void BlockPlayer(BlockPlayerRequest i_request) { send("BlockPlayer", i_request, i_request.SuccessCallback); }
        public void UnblockPlayer(UnblockPlayerRequest i_request) { send("UnblockPlayer", i_request, i_request.SuccessCallback); }
        public void RemoveFriend(RemoveFriendRequest i_request) { send("RemoveFriend", i_request, i_request.SuccessCallback); }

        // Gift
        public void SendGift(SendGiftRequest i_request) { send("SendGift", i_request, i_request.SuccessCallback); }
        public void GetFriendLists(GetFriendListsRequest i_request) { send("GetFriendLists", i_request, i_request.SuccessCallback); }
        public void GetGiftLists(GetGiftListsRequest i_request) { send("GetGiftLists", i_request, i_request.SuccessCallback); }
        public void RespondGiftRequest(RespondGiftRequestRequest i_request) { send("RespondGiftRequest", i_request, i_request.SuccessCallback); }
        public void RespondGiftRequestBulk(RespondGiftRequestBulkRequest i_request) { send("RespondGiftRequestBulk", i_request, i_request.SuccessCallback); }
        public void GetFriendRequests(GetFriendRequestsRequest i_request) { send("GetFriendRequests", i_request, i_request.SuccessCallback); }
        public void GetRandomFriendSuggestions(GetRandomFriendSuggestionsRequest i_request) { send("GetRandomFriendSuggestions", i_request, i_request.SuccessCallback); }

        private static void send<TResponse>(string i_operation, BaseMDGBSRequest i_request, Action<TResponse> i_successCallback)
            where TResponse : BaseMDGBSResponse, new()
        {
            string eventKey = EVENT_KEY_PREFIX + i_operation;
            new GameSparks.Api.Requests.LogEventRequest()
                .SetEventKey(eventKey)
                .SetEventAttribute("requestData", JsonConvert.SerializeObject(i_request))
                .Send((response) =>
                {
                    if (response.HasErrors)
                    {
                        i_request.ErrorCallback?.Invoke(new GameBackendServiceException("Error received from GameSparks event \"" + eventKey + "\". Error details: " + response.Errors.JSON, response.Errors.JSON));
                        return;
                    }

                    TResponse result;
                    try
                    {
                        var resultData = response.ScriptData.GetGSData("result");
                        var responseData = resultData.GetGSData("data") == null ? null : resultData.GetGSData("data").GetGSData("responseData");
                        result = responseData == null ? new TResponse() : JsonConvert.DeserializeObject<TResponse>(responseData.JSON) ?? new TResponse();
                        result.Status = resultData.GetString("status");
                        result.Type = resultData.GetString("type");
                    }
                    catch (Exception ex)
                    {
                        i_request.ErrorCallback?.Invoke(new GameBackendServiceException("Could not read the answer of GameSparks event \"" + eventKey + "\". Error details: " + ex.Message));
                        return;
                    }

                    i_successCallback?.Invoke(result);
                });
        }
    }
}
