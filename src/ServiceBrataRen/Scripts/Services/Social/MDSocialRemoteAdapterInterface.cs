
/*
 * Contract for the remote social backend: each member takes a single request object. It covers
 * enabling the social module, reading and updating profiles, camp data, friend requests and
 * blocks, and gifts.
 */
namespace BrataRen.MergeDragons
{
	public interface IMDSocialRemoteAdapter
	{
        // General
        void EnableSocialModuleForPlayer (EnableSocialModuleForPlayerRequest i_request);

        // Profile
        void GetPlayerProfileByID (GetPlayerProfileByIDGBSRequest i_request);

        /// <summary>
        /// Profile lookups come in single id, id list and tag variants, each with its own request
        /// type.
        /// </summary>
        void GetPlayerProfileByIDList (GetPlayerProfileByIDListGBSRequest i_request);

        void GetPlayerProfileByTag (GetPlayerProfileByTagGBSRequest i_request);

        void UpdatePlayerProfileCampName (UpdatePlayerProfileCampNameRequest i_request);

        void UpdatePlayerProfilePictureURL (UpdatePlayerProfilePictureURLRequest i_request);

        void UpdatePlayerProfileCampData (UpdatePlayerProfileCampDataRequest i_request);

        void UpdatePlayerMetaProfile (UpdatePlayerMetaProfileRequest i_request);

        void GetPlayerCampData (GetPlayerCampDataRequest i_request);

        // Friends & Blocks

        void AddPlayerAsFriend (AddPlayerAsFriendRequest i_request);

        /// <summary>
        /// Friend management offers a direct add alongside the send-and-respond request flow.
        /// </summary>
        void SendFriendRequest (SendFriendRequestRequest i_request);

        void RespondFriendRequest (RespondFriendRequestRequest i_request);

        void BlockPlayer (BlockPlayerRequest i_request);

        void UnblockPlayer (UnblockPlayerRequest i_request);

        void RemoveFriend (RemoveFriendRequest i_request);

        // Gift

        void SendGift (SendGiftRequest i_request);

        void GetFriendLists (GetFriendListsRequest i_request);

        void GetGiftLists (GetGiftListsRequest i_request);

        void RespondGiftRequest (RespondGiftRequestRequest i_request);

        /// <summary>
        /// Gift responses can be sent one at a time or in bulk.
        /// </summary>
        void RespondGiftRequestBulk (RespondGiftRequestBulkRequest i_request);

        void GetFriendRequests (GetFriendRequestsRequest i_request);

        void GetRandomFriendSuggestions (GetRandomFriendSuggestionsRequest i_request);
    }
}
