/*
 * Wraps the Facebook Unity SDK as a service. It initializes the SDK, logs in with the configured
 * read permissions, keeps a persistent "bound" flag through IPersistencyService, and notifies
 * listeners registered per FacebookEvent. After Initialize, OnInitComplete either finishes a
 * session the SDK already holds or, when the flag is set and the network is reachable, logs in
 * automatically. A completed login sets the flag, raises LOGGED_IN and, if public_profile is
 * granted, loads the player's profile. Friends load only after that profile arrives, and only with
 * user_friends granted. Failures in this chain raise FACEBOOK_PROVIDER_ERROR.
 */
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.Database;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.MiniJSON;
using System.Linq;
using Facebook.Unity;


namespace BrataRen.Framework.Services.SocialNetwork.Facebook
{
    public class FacebookAdapterService : AbstractService, IFacebook
    {
        /// <summary>
        /// Persistency key that is set true when a login completes and false on Logout. It is read
        /// during initialization to decide whether to log in without user action.
        /// </summary>
        private const string FACEBOOK_BOUND_KEY = "facebookBound";
        public const string USER_FRIENDS_PERMISSION = "user_friends";
        public const string PUBLIC_PROFILE_PERMISSION = "public_profile";

        /// <summary>
        /// A list is created lazily on the first AddListener for an event. Duplicates are allowed,
        /// so an Action added twice runs twice per trigger.
        /// </summary>
        private readonly Dictionary<FacebookEvent, List<Action>> _listeners = new Dictionary<FacebookEvent, List<Action>>();
        /// <summary>
        /// Null until the friends request succeeds. Each successful load replaces the whole array.
        /// </summary>
        private FBUser[] _friends;
        /// <summary>
        /// Null until a profile request succeeds, so GetMe returns null before then.
        /// </summary>
        private FBUser _self;
        public ScoreImplementation fbScore { get; set; }
        public PictureImplementation fbPicture { get; set; }

        /// <summary>
        /// Read once from Context at construction. The (bool) cast throws if the stored value is
        /// not a bool. The value selects the detailed field list in GetMe.
        /// </summary>
        private bool detailedProfileFlag;


        /// <summary>
        /// Both arrays are non-null after construction because a null argument is replaced by an
        /// empty array. READ_PERMISSIONS is the scope passed to every login.
        /// </summary>
        string[] READ_PERMISSIONS;
        string[] PUBLISH_PERMISSIONS;

        public FacebookAdapterService(string[] readPermissions = null, string[] publishPermissions = null) : base(null)
        {
            if (readPermissions != null )
            {
                READ_PERMISSIONS = readPermissions;
            }
            else
            {
                READ_PERMISSIONS = new string[] { };
            }

            if (publishPermissions != null)
            {
                PUBLISH_PERMISSIONS = publishPermissions;
            }
            else
            {
                PUBLISH_PERMISSIONS = new string[] { };
            }
            fbScore = new ScoreImplementation();
            fbPicture = new PictureImplementation();

            if (Context.Context.GetInstance().ContainsData("SocialNetworkService", "FacebookDetailedProfileFlag"))
            {
                detailedProfileFlag = (bool)Context.Context.GetInstance().GetData("SocialNetworkService", "FacebookDetailedProfileFlag");
            }
            else
            {
                detailedProfileFlag = false;
            }
        }

        public void Awake()
        {
        }

        public void Destroy()
        {
        }

        public void Start()
        {
        }

        /// <summary>
        /// The outcome arrives later, through OnInitComplete.
        /// </summary>
        public void Initialize()
        {
            Debug.Log("[FB] Initing...");
            FB.Init(OnInitComplete);
        }

        /// <summary>
        /// If the SDK is not initialized yet, it is initialized first and INIT_COMPLETE is raised
        /// here directly, without OnInitComplete's auto-login, before Login retries itself. success
        /// may be null because it is checked. failure always receives false.
        /// </summary>
        public void Login(Action success, Action<bool> failure)
        {
            if (!FB.IsInitialized)
            {
                Debug.Log("[FB] Not yet initialized. Will init again!");
                FB.Init(delegate { TriggerListeners(FacebookEvent.INIT_COMPLETE); Login(success, failure); });
                return;
            }
            // When login succeeds, OnLoginCompleted runs before the caller's success callback, so
            // the flag, the LOGGED_IN listeners and the profile request all start first.
            new LoginWithReadPermissions(READ_PERMISSIONS, delegate { OnLoginCompleted(); if (success != null) success(); }, delegate { failure(false); });
        }

        /// <summary>
        /// Clearing the flag stops the next initialization from logging in automatically. Listeners
        /// see LOGGED_OUT after the flag is already false.
        /// </summary>
        public void Logout(Action success, Action failure)
        {
            FB.LogOut();
            GetDataService().SetBool(FACEBOOK_BOUND_KEY, false);
            TriggerListeners(FacebookEvent.LOGGED_OUT);
        }

        /// <summary>
        /// Returns false when the key has never been stored.
        /// </summary>
        public bool IsFacebookBound()
        {
            return GetDataService().GetBool(FACEBOOK_BOUND_KEY, false);
        }

        public bool IsLoggedIn()
        {
            return FB.IsLoggedIn;
        }

        public FBUser GetMe()
        {
            return _self;
        }

        #region Score

        public void UpdateFBScore()
        {
            TriggerListeners(FacebookEvent.SCORE_UPDATE);
        }

        #endregion

        #region Friends

        /// <summary>
        /// Linear search by Id. Returns null if friends have not loaded yet or the id is absent.
        /// </summary>
        public FBUser GetFriend(string id)
        {
            for (int i = 0; _friends != null && i < _friends.Length; i++)
            {
                if (_friends[i].Id == id)
                {
                    return _friends[i];
                }
            }
            return null;
        }

        public FBUser[] GetFriends()
        {
            return _friends;
        }

        #endregion

        #region Listeners

        public void AddListener(FacebookEvent anEvent, Action listener)
        {
            if (!_listeners.ContainsKey(anEvent))
            {
                _listeners.Add(anEvent, new List<Action>());
            }
            _listeners[anEvent].Add(listener);
        }

        /// <summary>
        /// List.Remove deletes only the first occurrence, so a listener added twice must be removed
        /// twice.
        /// </summary>
        public void RemoveListener(FacebookEvent anEvent, Action listener)
        {
            if (_listeners.ContainsKey(anEvent) && _listeners[anEvent].Contains(listener))
            {
                _listeners[anEvent].Remove(listener);
            }
        }

        #endregion

        #region Messenger

        public string GetCurrentAccessToken()
        {
            return AccessToken.CurrentAccessToken.TokenString;
        }

        #endregion

        /// <summary>
        /// Reloads only the profile directly. Friends follow through OnSelfRetrieved when
        /// user_friends is granted.
        /// </summary>
        public void RefreshFriends()
        {
            if (IsLoggedIn() && Enumerable.Contains(AccessToken.CurrentAccessToken.Permissions, PUBLIC_PROFILE_PERMISSION))
            {
                LoadSelf();
            }
        }

        /// <summary>
        /// Null arrays become null enumerables. payload is serialized with MiniJSON into the
        /// request's data string. maxRecipients and title are left unset.
        /// </summary>
        public void SendAppRequest(string message, string[] friendIds = null, object payload = null, object[] filters = null,
            string[] excludeIds = null, Action<string[]> onComplete = null, Action onFail = null)
        {
            FB.AppRequest(message,
                friendIds == null ? default(IEnumerable<string>) : new List<string>(friendIds),
                filters == null ? default(IEnumerable<object>) : new List<object>(filters),
                excludeIds == null ? default(IEnumerable<string>) : new List<string>(excludeIds),
                default(int?),
                payload == null ? default(string) : Json.Serialize(payload),
                default(string),
                response =>
                {
                    // A cancelled or failed invitation leaves us without recipients
                    if (response == null || response.Cancelled || !string.IsNullOrEmpty(response.Error) || response.To == null ||
                        response.To.Any() == false)
                    {
                        if (onFail != null)
                        {
                            try
                            {
                                onFail();
                            }
                            catch (Exception e)
                            {
                                Debug.Log("[FB] AppRequest failed and callback also got exception: " + e.Message);
                            }
                        }
                        return;
                    }

                    // After a successful invitation generate the onComplete internal callback 
                    if (onComplete != null)
                    {
                        try
                        {
                            onComplete(response.To.ToArray());
                        }
                        catch (Exception e)
                        {
                            Debug.Log("[FB] AppRequest completed but callback got exception: " + e.Message);
                        }
                    }
                });
        }

        /// <summary>
        /// The Uri constructors throw on null or malformed strings before any SDK call is made.
        /// </summary>
        public void SendAppInvite(string appLinkUrl, string previewImageUrl, FacebookDelegate<IAppInviteResult> callback = null)
        {
            Uri _appLinkUrl = new Uri(appLinkUrl);
            Uri _previewImageUrl = new Uri(previewImageUrl);
            FB.Mobile.AppInvite(_appLinkUrl, _previewImageUrl, callback);
        }

        /// <summary>
        /// Dispatch iterates a copy of the list, so listeners that add or remove listeners while
        /// running do not change the current dispatch.
        /// </summary>
        private void TriggerListeners(FacebookEvent anEvent)
        {
            if (_listeners.ContainsKey(anEvent))
            {
                List<Action> actions = new List<Action>();
                actions.AddRange(_listeners[anEvent]);
                for (int i = 0; i < actions.Count; i++)
                {
                    actions[i]();
                }
            }
        }

        private void OnInitComplete()
        {
            Debug.Log("[FB] Init completed");

            TriggerListeners(FacebookEvent.INIT_COMPLETE);
            if (!IsLoggedIn())
            {
                Debug.Log("[FB] User is not logged in");
                // Auto-login requires both the stored bound flag and network reachability.
                // Otherwise the user simply stays logged out.
                if (GetDataService().GetBool(FACEBOOK_BOUND_KEY) && Application.internetReachability != NetworkReachability.NotReachable)
                {
                    Debug.Log("[FB] Will login");
                    // There is no success callback here, because OnLoginCompleted already handles
                    // a successful login.
                    Login(null, delegate (bool hasReadPerm) {
                        Debug.LogError("[FB] Facebook failed to log in. Has read permissions: " + hasReadPerm);
                        OnError();
                    });
                }
            }
            else
            {
                OnLoginCompleted();
            }
        }

        /// <summary>
        /// The flag is set before LOGGED_IN is raised, so listeners that call IsFacebookBound
        /// already see true.
        /// </summary>
        private void OnLoginCompleted()
        {
            Debug.Log("[FB] Login complete");
            GetDataService().SetBool(FACEBOOK_BOUND_KEY, true);
            TriggerListeners(FacebookEvent.LOGGED_IN);
            if (Enumerable.Contains(AccessToken.CurrentAccessToken.Permissions, PUBLIC_PROFILE_PERMISSION))
            {
                LoadSelf();
            }
        }

        private void LoadSelf()
        {
            new GetMe(OnSelfRetrieved, OnError, detailedProfileFlag);
        }

        /// <summary>
        /// The profile is stored before the friends request starts, so GetMe returns a value while
        /// friends are still loading.
        /// </summary>
        private void OnSelfRetrieved(FBUser obj)
        {
            _self = obj;
            if (Enumerable.Contains(AccessToken.CurrentAccessToken.Permissions, USER_FRIENDS_PERMISSION))
            {
                LoadFriends();
            }
        }

        private void LoadFriends()
        {
            new GetFriends(OnFriendsCompleted, OnError);
        }

        private void OnFriendsCompleted(FBUser[] obj)
        {
            _friends = obj;
        }

        private void OnError()
        {
            Debug.LogError("There was an error in Facebook Provider.");
            TriggerListeners(FacebookEvent.FACEBOOK_PROVIDER_ERROR);
        }

        /// <summary>
        /// Resolved from ServiceLocator on every call rather than cached.
        /// </summary>
        private IPersistencyService GetDataService()
        {
            return ServiceLocator.Instance.GetService<IPersistencyService>();
        }
    }
}
