using System;
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The friends feature's service: own profile, friend lists, invites, gifts, blocks and camp visits.
	/// Implemented over GameSparks (GGSocialFriendsService) and over Nakama (GGNakamaFriendService).
	/// </summary>
	public interface ISocialModuleFriendService : global::BrataRen.Framework.Services.IService
	{
		bool IsAuthenticated();
		void Authenticate(Action<bool> callback);
		bool IsSocialModuleEnabled();

		// Own profile
		GGUserModel.Player GetMyUserModel();
		bool HasCampProfileBeenSet();
		void SetUserStats(int i_dragonPower, int i_starCount, int i_score, int i_dragonsDiscovered, string i_bestLevelId, Action i_successCallback, Action i_errorCallback);
		void SetProfileInfo(string i_campName, string i_profilePicUrl, Action i_successCallback, Action i_errorCallback);

		// Friends
		void GetFriendLists(Action<List<GGUserModel.Friend>> i_successCallback, Action i_errorCallback);
		void GetNPCs(Action<List<GGUserModel.Friend>> i_successCallback, Action i_errorCallback);
		void GetFindFriendsList(int i_count, Action<List<GGUserModel>> i_successCallback, Action i_errorCallback);
		void GetUserByTag(string i_tag, Action<GGUserModel> i_successCallback, Action i_errorCallback);
		void VisitCamp(GGUserModel i_user, Action i_successCallback, Action i_errorCallback);
		void InviteFriend(GGUserModel i_toUser, string i_friendSource, Action<GGFriendRequestModel> i_successCallback, Action i_errorCallback);
		bool HasInviteBeenSent(GGUserModel user);
		void BlockPlayer(GGUserModel i_userModel, Action i_successCallback, Action i_errorCallback);
		void UnblockPlayer(GGUserModel i_userModel, Action i_successCallback, Action i_errorCallback);
		void SetUserShowHideStatus(GGUserModel user, bool isHidden, Action i_successCallback, Action i_errorCallback);
		bool IsUserHidden(GGUserModel user);
		bool IsSuggestionsCacheExpired();
		string GetFormattedFindFriendsCooldown();

		// Requests (friend requests and gifts)
		int GetRequestCount();
		void GetRequestsList(Action<List<GGBaseRequestModel>> i_successCallback, Action i_errorCallback);
		void RespondFriendRequest(GGFriendRequestModel i_friendRequest, int i_responseType, Action<string> i_successCallback, Action i_errorCallback);
		void RespondGiftRequest(string i_giftKey, int i_responseType, Action<List<string>> i_successCallback, Action i_errorCallback);
		void RespondGiftRequestBulk(List<string> i_giftKeys, int i_responseType, Action<List<string>> i_successCallback, Action i_errorCallback);

		// Gifts
		void SendGiftToUser(GGUserModel i_user, GGGiftModel i_gift, Action i_successCallback, Action<int> i_errorCallback);
		bool HasUserBeenSentGift(GGUserModel user);
		bool IsGiftingInCooldown();
		string GetFormattedGiftCooldown();
		int GetNumberOfGiftsLeftToSend();

		// Social invites and the social dragon
		int GetSocialInvitesSent();
		void SocialInviteSent(Action<bool> callback);
		bool IsSocialInviteInCooldown();
		string GetFormattedInviteCooldown();
		bool CanClaimSocialDragon();
		void TryClaimSocialDragon(Action<bool> callback);

		// Account linking
		void LinkFacebook(Action<bool> callback);
		void SetAsSecondaryDevice(string tag, Action<bool> callback);
		void HijackFacebookLink(Action<bool> callback);
	}
}
