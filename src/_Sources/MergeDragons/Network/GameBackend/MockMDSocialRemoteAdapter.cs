/*
 * Stands in for the social backend adapter without any network traffic. Every method calls the
 * request's SuccessCallback at once, on the calling thread, before returning, and no method ever
 * calls an error callback. Responses are newly created and mostly left with their default field
 * values, and nothing is stored between calls, so for example adding a friend and then fetching
 * friend lists does not show that friend. Each request must carry a non-null SuccessCallback, or
 * the call throws NullReferenceException.
 */
using Newtonsoft.Json;

namespace BrataRen.MergeDragons {
    public class MockMDSocialRemoteAdapter : IMDSocialRemoteAdapter {
        public void EnableSocialModuleForPlayer(EnableSocialModuleForPlayerRequest i_request) {
            i_request.SuccessCallback(new EnableSocialModuleForPlayerResponse {});
        }

        public void GetPlayerProfileByID(GetPlayerProfileByIDGBSRequest i_request) {
            // Sets the profile to null explicitly, so callers always take their not-found path for
            // ID lookups.
            i_request.SuccessCallback(new GetPlayerProfileByIDGBSResponse {
                PlayerProfile = null
            });
        }

        public void GetPlayerProfileByIDList(GetPlayerProfileByIDListGBSRequest i_request) {
            // No fields are set, so any profile list in the response keeps its default value.
            i_request.SuccessCallback(new GetPlayerProfileByIDListGBSResponse { });
        }

        public void GetPlayerProfileByTag(GetPlayerProfileByTagGBSRequest i_request) {
            // Tag lookups also report no profile, just as ID lookups do.
            i_request.SuccessCallback(new GetPlayerProfileByTagGBSResponse {
                PlayerProfile = null
            });
        }

        public void UpdatePlayerProfileCampName(UpdatePlayerProfileCampNameRequest i_request) {
            // Update calls report success without changing anything, so a later fetch will not
            // reflect the new name, picture, camp or meta data.
            i_request.SuccessCallback(new UpdatePlayerProfileCampNameResponse { });
        }

        public void UpdatePlayerProfilePictureURL(UpdatePlayerProfilePictureURLRequest i_request) {
            i_request.SuccessCallback(new UpdatePlayerProfilePictureURLResponse { });
        }

        public void UpdatePlayerProfileCampData(UpdatePlayerProfileCampDataRequest i_request) {
            i_request.SuccessCallback(new UpdatePlayerProfileCampDataResponse { });
        }

        public void UpdatePlayerMetaProfile(UpdatePlayerMetaProfileRequest i_request) {
            i_request.SuccessCallback(new UpdatePlayerMetaProfileResponse { });
        }

        public void GetPlayerCampData(GetPlayerCampDataRequest i_request) {
            // Camp data is reported as null, so code that loads another player's home must handle
            // a missing save.
            i_request.SuccessCallback(new GetPlayerCampDataResponse {
                PlayerHomeSaveData = null
            });
        }

        public void AddPlayerAsFriend(AddPlayerAsFriendRequest i_request) {
            // Friend and block actions all succeed with empty responses and keep no record of the
            // relationship.
            i_request.SuccessCallback(new AddPlayerAsFriendResponse {});
        }

        public void SendFriendRequest(SendFriendRequestRequest i_request) {
            i_request.SuccessCallback(new SendFriendRequestResponse
            {
            });
        }

        public void RespondFriendRequest(RespondFriendRequestRequest i_request) {
            i_request.SuccessCallback(new RespondFriendRequestResponse { });
        }

        public void BlockPlayer(BlockPlayerRequest i_request) {
            i_request.SuccessCallback(new BlockPlayerResponse {});
        }

        public void UnblockPlayer(UnblockPlayerRequest i_request) {
            i_request.SuccessCallback(new UnblockPlayerResponse {});
        }

        public void RemoveFriend(RemoveFriendRequest i_request) {
            i_request.SuccessCallback(new RemoveFriendResponse {});
        }

        public void SendGift(SendGiftRequest i_request) {
            // Gifts are accepted without being delivered anywhere, so GetGiftLists never returns
            // them.
            i_request.SuccessCallback(new SendGiftResponse {
            });
        }

        public void GetFriendLists(GetFriendListsRequest i_request) {
            i_request.SuccessCallback(new GetFriendListsResponse {
            });
        }

        public void GetGiftLists(GetGiftListsRequest i_request) {
            i_request.SuccessCallback(new GetGiftListsResponse { 
            });
        }

        public void RespondGiftRequest(RespondGiftRequestRequest i_request) {
            i_request.SuccessCallback(new RespondGiftRequestResponse {
            });
        }

        public void RespondGiftRequestBulk(RespondGiftRequestBulkRequest i_request) {
            // The bulk response leaves its key list and response type at defaults, so callers see
            // no processed gift keys.
            i_request.SuccessCallback(new RespondGiftRequestBulkResponse
            {
            });
        }

        public void GetFriendRequests(GetFriendRequestsRequest i_request) {
            i_request.SuccessCallback(new GetFriendRequestsResponse
            {
            });
        }

        public void GetRandomFriendSuggestions(GetRandomFriendSuggestionsRequest i_request) {
            // Suggestions come back with no players, so suggestion screens show their empty state.
            i_request.SuccessCallback(new GetRandomFriendSuggestionsResponse
            {
            });
        }
    }
}
