/*
 * Facebook service contract that combines login, user and friend lookup, event listeners and app
 * requests with score and picture helpers exposed as settable properties.
 */
using System;
using Facebook.Unity;

namespace BrataRen.Framework.Services.SocialNetwork.Facebook
{
	/// <summary>
	/// Events a listener can subscribe to through AddListener and RemoveListener, both of which
	/// take parameterless callbacks.
	/// </summary>
	public enum FacebookEvent
	{
		LOGGED_IN,
		LOGGED_OUT,
		SCORE_UPDATE,
		INIT_COMPLETE,
		FACEBOOK_PROVIDER_ERROR
	}

	public interface IFacebook : IService, IFacebookScores, IFacebookPictures
	{
		void Initialize();
		/// <summary>
		/// Login reports failure by passing a bool to its failure callback.
		/// </summary>
		void Login(Action success, Action<bool> failure);
		void Logout(Action success = null, Action failure = null);
		bool IsLoggedIn();
		FBUser GetMe();
		FBUser GetFriend(string id);
		FBUser[] GetFriends();
		void AddListener(FacebookEvent anEvent, Action listener);
		void RemoveListener(FacebookEvent anEvent, Action listener);

		void UpdateFBScore();

		// Helper
		string GetCurrentAccessToken();
		void RefreshFriends();
		/// <summary>
		/// Only message is required; the remaining targeting and callback arguments default to
		/// null.
		/// </summary>
		void SendAppRequest(string message, string[] friendIds = null, object payload = null, object[] filters = null,
			string[] excludeIds = null, Action<string[]> onComplete = null, Action onFail = null);
		void SendAppInvite(string appLinkUrl, string previewImageUrl, FacebookDelegate<IAppInviteResult> callback = null);
	}

	public interface IFacebookScores
	{
		ScoreImplementation fbScore { get; set; }
	}

	public interface IFacebookPictures
	{
		PictureImplementation fbPicture { get; set; }
	}
}
