#pragma warning disable 649

using System;
using System.Collections.Generic;
using UnityEngine;

using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using BrataRen.Framework.Services.Database;
using System.Linq;


namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Updated for MD
	/// </summary>
	public class GGSocialFriendsService : global::BrataRen.Framework.Services.AbstractService, ISocialModuleFriendService
	{

    /// <summary>
    /// Service Dependencies
    /// </summary>
    [global::BrataRen.Framework.Services.ServiceDependency (typeof (IPersistencyService))]
		private IPersistencyService persistencyService;

    #region PERSISTED ACROSS APP RESTART
    private bool socialModuleEnabledForUserFlag = true;
		private const string PERSISTENCY_KEY__LOCAL_GIFT_SENT_USERS = "";
		private List<string> giftSentDuringCooldownUserIDLocalPersistedList = new List<string> ();

		private int _giftsSent
		{
			get { return Game.Instance.player.giftsSent; }
			set { Game.Instance.player.giftsSent = value; }
		}
		private DateTime _timeStampOfGiftReset
		{
			get { return new DateTime(Game.Instance.player.giftResetTime); }
			set { Game.Instance.player.giftResetTime = value.Ticks; }
		}

		private const int NUMBER_OF_GIFTS_TO_SEND = 5; //the numbers of gifts a user gets at the beginning of a fixed timespan (i.e. 24hrs)
		private int _numberOfGiftsLeftToSend
		{
			get { return Mathf.Max(NUMBER_OF_GIFTS_TO_SEND - _giftsSent, 0); }
		}

		private DateTime _timestampOfFindFriendsReset
		{
			get { return new DateTime(Game.Instance.player.findFriendsResetTime); }
			set { Game.Instance.player.findFriendsResetTime = value.Ticks; }
		}

		private List<string> _cachedFindFriendsIdsList
		{
			get { return Game.Instance.player.cachedFindFriendsIds; }
			set { Game.Instance.player.cachedFindFriendsIds = value; }
		}
		private DateTime _timestampOfInviteReset
		{
			get { return new DateTime(Game.Instance.player.inviteResetTime); }
			set { Game.Instance.player.inviteResetTime = value.Ticks; }
		}

		private int _numberOfInvitesSent
		{
			get { return Game.Instance.player.invitesSent; }
			set { Game.Instance.player.invitesSent = value; }
		}

    #endregion

		#region NO PERSISTENCY - LOCAL COPY ONLY

		private GGUserModel.Player ownPlayer;

    private List<GGUserModel.Friend> activeFriendsListLocalCopy;
    private List<GGUserModel.Friend> hiddenFriendsListLocalCopy;
    private List<GGUserModel.Friend> blockedPlayersListLocalCopy;

    private List<GGGiftRequestModel> sentGiftRequestListLocalCopy;
    private List<GGGiftRequestModel> receivedGiftRequestListLocalCopy;
    private List<GGFriendRequestModel> receivedFriendRequestsListLocalCopy;

    
    #endregion

		private bool _needsRefresh = false;

		public GGSocialFriendsService() : base(null)
		{
		}

  #region IService implementation

  public void Awake()
	{
			string serializedGiftSentUsersList = 
				persistencyService.GetString(GGSocialFriendsService.PERSISTENCY_KEY__LOCAL_GIFT_SENT_USERS);

			if (string.IsNullOrEmpty(serializedGiftSentUsersList) == false)
			{
				// If there's a list of gift sent users serialized, use those
				this.giftSentDuringCooldownUserIDLocalPersistedList = 
					JsonConvert.DeserializeObject<List<string>>(serializedGiftSentUsersList);
				
				if (this.giftSentDuringCooldownUserIDLocalPersistedList == null)
				{
					this.giftSentDuringCooldownUserIDLocalPersistedList = new List<string>();
				}
			}
			else  
			{
				// Eitherwise initialize a new list...				
				if (this.giftSentDuringCooldownUserIDLocalPersistedList == null)
				{
					this.giftSentDuringCooldownUserIDLocalPersistedList = new List<string>();
				}

				// ...and serialize/flush it to persistence
				this.persistencyService.SetString(
					GGSocialFriendsService.PERSISTENCY_KEY__LOCAL_GIFT_SENT_USERS, 
					JsonConvert.SerializeObject(this.giftSentDuringCooldownUserIDLocalPersistedList), true);
			}
	}
	
	public void Start()
	{
#region REACT TO GAMESPARKS_AUTH_SUCCESS EVENT
		global::BrataRen.Framework.Core.EventSystem.EventDispatcher.AddEventListener ("ggevent-gbs-auth-success", gbsAuthenticatedEventHandler);
#endregion
	}
	
	public void Destroy()
	{
	}
  #endregion

  #region ISocialModuleCoreService implementation

  public bool IsAuthenticated()
  {
    return true;
  }

  public void Authenticate( Action<bool> callback )
  {
    callback( true );
  }

	#endregion

  #region GBS navigation

  private void gbsAuthenticatedEventHandler(string i_eventType, Dictionary<string, object> i_eventPayload)
	{
		EnableSocialModuleForPlayer(new EnableSocialModuleForPlayerRequest(
			delegate(EnableSocialModuleForPlayerResponse i_response)
			{
				//Finish processing...
				global::BrataRen.Framework.Core.EventSystem.EventDispatcher.RemoveEventListener ("ggevent-gbs-auth-success", gbsAuthenticatedEventHandler);
				
				this.socialModuleEnabledForUserFlag = true;

				Log.Info("Social module is enabled for current user!");

				this.ownPlayer = i_response.PlayerProfile == null ? 
					null : convertPlayerProfileROToUserModel<GGUserModel.Player>(i_response.PlayerProfile);
			}
			,
			delegate(GameBackendServiceException ex)
			{
				//Finish processing...
				global::BrataRen.Framework.Core.EventSystem.EventDispatcher.RemoveEventListener ("ggevent-gbs-auth-success", gbsAuthenticatedEventHandler);
				
				this.socialModuleEnabledForUserFlag = false;

				Log.Info("Social module is not enabled properly for current user! " + "Please disable features...");

				this.ownPlayer = null;
			}));
	}


  /// <summary>
  /// Description:
  /// Requires social module to be enabled if currently not and gets user MD social profile containing your own social profile.
  /// 
  /// Params:
  /// - i_request.callback : A callback containing a MD social profile for current user
  ///                                
  /// Returns:
  /// 
  /// A callback containing a MD social profile for current user
  /// </summary>
  public void EnableSocialModuleForPlayer(EnableSocialModuleForPlayerRequest i_request)
	{

    i_request.RequesterGGClientID = GGServices.GetUserService().GetUserID();

		string requestDataString = JsonConvert.SerializeObject(i_request);
		
		new GameSparks.Api.Requests.LogEventRequest ()
			.SetEventKey ("ADHOC_mdSocialEnableSocialModuleForPlayer")
			.SetEventAttribute ("requestData", requestDataString)
			.Send ((response) => {
				
				if (!response.HasErrors)
				{
					Log.Info("Finished calling EnableSocialModuleForPlayer: \n\t- Response: " + response.ScriptData.GetGSData("result").JSON);

					EnableSocialModuleForPlayerResponse enableSocialModuleForPlayerRespose = 
						JsonConvert.DeserializeObject<EnableSocialModuleForPlayerResponse>(
							response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("responseData").JSON.Clone() as string);  //Temp fix for GameSparks bug where it cannot properly cast

					enableSocialModuleForPlayerRespose.Status = response.ScriptData.GetGSData("result").GetString("status");
					enableSocialModuleForPlayerRespose.Type = response.ScriptData.GetGSData("result").GetString("type");
					
					i_request.SuccessCallback(enableSocialModuleForPlayerRespose);
				}
				else 
				{
					Log.Info("Finished calling EnableSocialModuleForPlayer with error: \n\t- Error Response: " + response.Errors.JSON);

					i_request.ErrorCallback(new GameBackendServiceException("Finished calling EnableSocialModuleForPlayer with error! " + 
					                                                        "Error details: " + response.Errors.JSON,
					                                                        response.Errors.JSON));							
				}
			});
	}

  /// <summary>
  /// Description:
  /// Tells whether social module is enabled for user or not.
  /// 
  /// Returns:
  /// 
  /// Boolean indicating whether social module is enabled for user or not
  /// </summary>
  public bool IsSocialModuleEnabled()
  {
    return true;
  }
  #endregion

  #region ISocialModuleUserService implementation


  /// <summary>
  /// Description:
  /// Returns player MD profile
  /// 
  /// Returns:
  /// 
  /// A simple user profile containing MD profile info about player
  /// </summary>
  public GGUserModel.Player GetMyUserModel()
	{
		return ownPlayer;
  } 

	public bool HasCampProfileBeenSet()
	{
		return (this.ownPlayer != null && 
			!string.IsNullOrEmpty(this.ownPlayer.CampName));
	}
	
  /// <summary>
  /// Description:
  /// Calls GameBackend's API for setting user statistics and returns as success callback the user model/profile updated
  /// 
  /// Params:
  /// - i_dragonPower                 : Dragon Power
  /// - i_starCount                   : Star Count
  /// - i_score                       : Score
  /// - i_successCallback             : Callback in the event of success
  /// - i_errorCallback               : Callback in the event of error
  /// 
  /// Returns:
  /// 
  /// - i_successCallback: A callback containing a simpleUserProfile with user statistics values in MD Social Module
  /// - i_errorCallback: A callback in the event of scripts failing
  /// </summary>
  public void SetUserStats(int i_dragonPower, 
                           int i_starCount, 
                           int i_score,
                           int i_dragonsDiscovered,
													 string i_bestLevelId,
                           Action i_successCallback, 
                           Action i_errorCallback)
  {
		UpdatePlayerMetaProfileRequest request = new UpdatePlayerMetaProfileRequest(
			new PlayerMetaProfileRO(i_starCount, i_dragonPower, i_score, i_dragonsDiscovered, i_bestLevelId),
			delegate(UpdatePlayerMetaProfileResponse i_response)
			{
				this.ownPlayer = convertPlayerProfileROToUserModel<GGUserModel.Player>(i_response.PlayerProfile);

        if(i_successCallback != null)
        {
          i_successCallback();
        }
			},
			delegate(GameBackendServiceException ex)
			{
				if(i_errorCallback != null)
				{
					i_errorCallback();
				}
			}
		);

		GameBackend.MDSocialModule.UpdatePlayerMetaProfile (request);
  }

  /// <summary>
  /// Description:
  /// Calls GameBackend's API for updating the user profile with new camp name and profile pic URL
  /// 
  /// Returns:
  /// 
  /// - i_successCallback: A callback in the event of success
  /// - i_errorCallback: A callback in the event of scripts failing
  /// </summary>
  public void SetProfileInfo( string i_campName,
                              string i_profilePicUrl,
                              System.Action i_successCallback,
                              System.Action i_errorCallback )
  {
		UpdatePlayerProfileCampDataRequest request = new UpdatePlayerProfileCampDataRequest(
			i_campName,
			i_profilePicUrl,
			delegate(UpdatePlayerProfileCampDataResponse i_response)
			{
				//Cache user model from user profile
				this.ownPlayer = convertPlayerProfileROToUserModel<GGUserModel.Player>(i_response.PlayerProfile);
				
				if(i_successCallback != null)
				{
					i_successCallback();
				}
			},
			delegate(GameBackendServiceException ex)
			{
				if(i_errorCallback != null)
				{
					i_errorCallback();
				}
			}
		);
		
		GameBackend.MDSocialModule.UpdatePlayerProfileCampData(request);
  }

  /// <summary>
  /// Description:
  /// 
  /// Calls API for retrieving friend lists and returns as success callback a list of user profiles that will contain friend statuses.
  /// 
  /// Returns:
  /// 
  /// - i_successCallback: A callback that contains list of user profile for friends containing their profiles along the friendship status each belongs to
  ///                      whether active, with blocked players list respectively.
  ///                    
  ///           The list of user profile for friends: {                   
  ///                                                  FriendProfile -> { //Use the status, but remember Friend status may be: Active, Blocked, Hidden...
  ///                                                                     FriendStatus: "Active|Blocked|Hidden",
  ///                                                                     etc...
  ///                                                                    }
  ///                                                },
  ///                                                etc...
  /// 
  /// - i_errorCallback: A callback in the event of scripts failing
  /// </summary>
  public void GetFriendLists(Action<List<GGUserModel.Friend>> i_successCallback, Action i_errorCallback)
  {
		//Calling API...
		GetFriendListsRequest request = new GetFriendListsRequest(
			true,
			true,
			true,
			delegate(GetFriendListsResponse i_response)
			{
				List<GGUserModel.Friend> activeFriendsList = convertFriendPlayerProfileListROToUserModelList(i_response.ActiveFriendsList);
				List<GGUserModel.Friend> hiddenFriendsList = convertFriendPlayerProfileListROToUserModelList(i_response.HiddenFriendsList);
				List<GGUserModel.Friend> blockedPlayersList = convertFriendPlayerProfileListROToUserModelList(i_response.BlockedPlayersList);
				
				this.activeFriendsListLocalCopy = activeFriendsList == null ? new List<GGUserModel.Friend>() : new List<GGUserModel.Friend>(activeFriendsList);
				this.hiddenFriendsListLocalCopy = hiddenFriendsList == null ? new List<GGUserModel.Friend>() : new List<GGUserModel.Friend>(hiddenFriendsList); 
				this.blockedPlayersListLocalCopy = blockedPlayersList == null ? new List<GGUserModel.Friend>() : new List<GGUserModel.Friend>(blockedPlayersList);
				
				i_successCallback (activeFriendsList);

				_needsRefresh = false;
			},
			delegate(GameBackendServiceException ex)
			{
				i_errorCallback(); 
			}
		);
		
		GameBackend.MDSocialModule.GetFriendLists(request);
  }

  /// <summary>
  /// Description:
  /// 
  /// Calls API for retrieving Gift lists and returns as success callback a list of user profiles that will contain gift statuses and corresponding id.
  /// 
  /// Returns:
	/// 
	/// - i_successCallback: A callback that contains list of user profile for Gift recipients containing their profiles along the Gift status each belongs to
  ///                      whether active, will contain also array of IDs with gift recipients
  ///                    
  ///           The list of user profile for Gift recipients: {                   
  ///                                                  GiftRecipientProfile -> { //Use the status, but remember Gift status may be: Active, Blocked, Hidden...
  ///                                                                     FriendStatus: "Active|Blocked|Hidden",
  ///                                                                     etc...
  ///                                                                    }
  ///                                                },
  ///                                                etc...
  /// 
  /// - i_errorCallback: A callback in the event of scripts failing
  /// </summary>
  public void GetGiftRequestLists( Action<List<GGGiftRequestModel>> i_successCallback, Action i_errorCallback )
  {
    //Calling API...
		GetGiftListsRequest request = new GetGiftListsRequest( 
				true, 
				false,
			delegate(GetGiftListsResponse response)
			{
        	List<GGGiftRequestModel> receivedGiftsList = convertGiftRequestROListToGGGiftRequestModelList(response.ReceivedGiftsList, GetMyUserModel());
        
								this.sentGiftRequestListLocalCopy = new List<GGGiftRequestModel>();
        	this.receivedGiftRequestListLocalCopy = (receivedGiftsList == null) ? new List<GGGiftRequestModel> () : new List<GGGiftRequestModel> (receivedGiftsList);

         	i_successCallback (receivedGiftsList);
        },
			delegate(GameBackendServiceException ex)
			{
				i_errorCallback();
			}
		);
		
		GameBackend.MDSocialModule.GetGiftLists(request);
  }

  /// <summary>
  /// Description:
  /// 
  /// Calls API for retrieving friends requests and returns as success callback a list of friend requests.
  /// 
  /// Returns:
  /// 
  /// - i_successCallback: A callback that contains list of friend requests.
  /// 
  /// - i_errorCallback: A callback in the event of scripts failing
  /// </summary> 
  public void GetFriendsRequestsList(Action<List<GGFriendRequestModel>> i_successCallback, Action i_errorCallback)
  {
		//Calling API...
		GetFriendRequestsRequest request = new GetFriendRequestsRequest(
			delegate(GetFriendRequestsResponse i_response)
			{
				List<GGFriendRequestModel> receivedFriendRequestsList = convertActiveFriendRequestROListToGGFriendRequestModelList(i_response.ActiveFriendRequestsList, GetMyUserModel());

				this.receivedFriendRequestsListLocalCopy = (receivedFriendRequestsList == null) ? new List<GGFriendRequestModel>() : new List<GGFriendRequestModel> (receivedFriendRequestsList);

				RemoveFromCachedFindFriendsIdsList(i_response.ActiveSentFriendRequestsIDList);

				i_successCallback (receivedFriendRequestsList);
			},
			delegate(GameBackendServiceException ex)
			{
				i_errorCallback();
			}
		);
		
		GameBackend.MDSocialModule.GetFriendRequests(request);
  }

  /// <summary>
  /// Removes players with pending sent friend requests from the cached find friends list.
  /// </summary>
  private void RemoveFromCachedFindFriendsIdsList(List<string> i_playerIDs)
  {
    if(i_playerIDs != null && i_playerIDs.Count > 0 && _cachedFindFriendsIdsList != null && _cachedFindFriendsIdsList.Count > 0)
    {
      _cachedFindFriendsIdsList = _cachedFindFriendsIdsList.Except(i_playerIDs).ToList();
    }
  }

	/// <summary>
	/// Returns the number of gifts the user still can send. 
	/// </summary>
	/// <returns>The number of gifts left to send.</returns>
	public int GetNumberOfGiftsLeftToSend()
	{
		CheckForEndOfCooldown();

		return _numberOfGiftsLeftToSend;
	}
	// Checks if a gift is wrapping up and all the quantities need to be reset to their original value
	private void CheckForEndOfCooldown()
	{
		if(_numberOfGiftsLeftToSend <= 0)
		{
			if(!IsGiftingInCooldown())
			{
				// The user has sent all his possible gifts AND his cooldown has passed.
				// He can send new gifts
				_giftsSent = 0; 
				ownPlayer?.GiftRecipients.Clear();

				if (this.giftSentDuringCooldownUserIDLocalPersistedList == null)
				{
					this.giftSentDuringCooldownUserIDLocalPersistedList = new List<string>();
				}
				else 
				{
					this.giftSentDuringCooldownUserIDLocalPersistedList.Clear();
				}

				this.persistencyService.SetString(
					GGSocialFriendsService.PERSISTENCY_KEY__LOCAL_GIFT_SENT_USERS, 
					JsonConvert.SerializeObject(this.giftSentDuringCooldownUserIDLocalPersistedList), true);
			}
		}
	}

  /// <summary>
  /// Description:
  /// 
  /// Calls API for sending gifts to a user.
  ///  
  /// Returns:
  /// 
  /// - i_successCallback: A callback in the event of success
  /// - i_errorCallback:   A callback with reason id -1 in the event of scripts failing.
  ///           
  /// </summary>
  public void SendGiftToUser(GGUserModel i_user, GGGiftModel i_gift, System.Action i_successCallback, System.Action<int> i_errorCallback)
  {
			 // Abort... user has reached maximum gifts
			if(_numberOfGiftsLeftToSend <= 0 || HasUserBeenSentGift(i_user))
			{
				return;
			}

		//Calling API...
		SendGiftRequest request = new SendGiftRequest(i_gift.PlayerId, i_gift.GiftId,
			delegate(SendGiftResponse response)
			{
					_giftsSent += 1;

					if(_numberOfGiftsLeftToSend == 0)
					{
						StartGiftingCooldown();
					}

					sentGiftRequestListLocalCopy.Add(new GGGiftRequestModel(ownPlayer, i_user, string.Empty, i_gift.GiftId));
					
					//Save changes to persistence
					if (this.giftSentDuringCooldownUserIDLocalPersistedList == null)
					{
						this.giftSentDuringCooldownUserIDLocalPersistedList = new List<string>();
					}
					
					this.giftSentDuringCooldownUserIDLocalPersistedList.Add(i_user.Id);
					
					this.persistencyService.SetString(
						GGSocialFriendsService.PERSISTENCY_KEY__LOCAL_GIFT_SENT_USERS, 
						JsonConvert.SerializeObject(this.giftSentDuringCooldownUserIDLocalPersistedList), true);

					i_successCallback();

			},
			delegate(GameBackendServiceException ex)
			{
				i_errorCallback( -1 );
			}
		);
		
		GameBackend.MDSocialModule.SendGift(request);
  }

  /// <summary>
  /// Description:
  /// 
  /// Calls API for retrieving a list of all recent requests sent with  its recipients - mostly for notification purposes.
  /// 
  /// Returns:
  /// 
  /// - i_successCallback: A callback that contains list of recent requests sent to them of all request types.
  /// 
  /// Example usage
  /// 
  /// Invite: 
  ///      - If User1 sends invite, the list will be [“20:35 - Sendt invite to User1”];
  /// Gift:
  ///      - User1 sends you gift -> [“20:35 - Sendt gift to User1”]
  ///      - User1 sends another gift (same day) -> [“20:35 - Sendt gift to User1”; “20:26 - Sendt gift to User1”]
  /// Friend:
  ///      - Send friend request and receive a response in form of accept or decline, will return
  ///      [“10:35 - Send friend req to User1”, “00:33 - Your request has been (accepted|declined)].
  ///           
  /// </summary> 
  public void GetRequestsList(Action<List<GGBaseRequestModel>> i_successCallback, Action i_errorCallback)
  {
    // Intentionally left blank
  }

  /// <summary>
  /// Description:
  /// 
  /// Returns request count for notification purposes
  /// 
  /// Returns:
  /// 
  /// - Count:int
  /// </summary>   
  public int GetRequestsCount()
  {
    return 0;
    
  }

	/// <summary>
	/// Responds to a gift request. 
	/// </summary>
	/// <param name="i_giftKey">The key of the gift request.</param>
	/// <param name="i_responseType">The type of response to the gift. ACCEPT is the only usable response.</param>
	/// <param name="i_successCallback">Success callback.</param>
	/// <param name="i_errorCallback">Error callback.</param>
	public void RespondGiftRequest(string i_giftKey, int i_responseType, Action<List<string>> i_successCallback, Action i_errorCallback)
	{
		RespondGiftRequestRequest request = new RespondGiftRequestRequest(i_giftKey, i_responseType,
			delegate(RespondGiftRequestResponse response)
			{
				i_successCallback(new List<string>());
			},
			delegate(GameBackendServiceException ex)
			{
				i_errorCallback();
			}
		);
		
		GameBackend.MDSocialModule.RespondGiftRequest(request);
	}

	/// <summary>
	/// Responds to a list of gift requests in bulk.
	/// </summary>
	/// <param name="i_giftKeys">The list of gift keys to respond to.</param>
	/// <param name="i_responseType">The type of response to the gift. ACCEPT is the only usable response.</param>
	/// <param name="i_successCallback">Success callback.</param>
	/// <param name="i_errorCallback">Error callback.</param>
	public void RespondGiftRequestBulk(List<string> i_giftKeys, int i_responseType, Action<List<string>> i_successCallback, Action i_errorCallback)
	{
		RespondGiftRequestBulkRequest request = new RespondGiftRequestBulkRequest(i_giftKeys, i_responseType,
			delegate(RespondGiftRequestBulkResponse response)
			{
				i_successCallback(new List<string>());
			},
			delegate(GameBackendServiceException ex)
			{
				i_errorCallback();
			}
		);

		GameBackend.MDSocialModule.RespondGiftRequestBulk(request);
	}

  /// <summary>
  /// Starts the cooldown until the user can send more gifts. 
  /// </summary>
  private void StartGiftingCooldown()
  {
			_giftsSent++;

			int numberOfHoursCooldown = 24;

			DateTime cooldownTime = DateTime.UtcNow;
			cooldownTime = cooldownTime.AddSeconds (GGServices.GetTimerService().RemoteLocalTimeDelta);
			this._timeStampOfGiftReset = cooldownTime.AddHours(numberOfHoursCooldown);

  }

  /// <summary>
  /// Checks if user gift amount has reached user gifting limits and user, is still waiting the cooldown time
  /// </summary>
  public bool IsGiftingInCooldown()
  {
    return TimeUntilGiftingCooldownEnds() > TimeSpan.Zero;
  }

  /// <summary>
  /// Returns formatted text indicating remaining waiting time for gifting cooldown to end.
  /// </summary>
  /// <returns></returns>
	public string GetFormattedGiftCooldown()
	{
		float totalSeconds = (float)TimeUntilGiftingCooldownEnds ().TotalSeconds;
		return string.Format ( I2.Loc.ScriptLocalization.Script.Event_Camp_Side_Button_Before, "\n" + Timer.GetDisplayString (totalSeconds, false));
	}

	/// <summary>
	/// Returns the time until the user can send more gifts. Zero if user is not waiting. 
	/// </summary>
	/// <returns>Time until the next gift cooldown ends.</returns>
	private TimeSpan TimeUntilGiftingCooldownEnds()
	{
		DateTime currentTime = DateTime.UtcNow;
		currentTime = currentTime.AddSeconds (GGServices.GetTimerService().RemoteLocalTimeDelta);
		return _timeStampOfGiftReset - currentTime;
	}

  /// <summary>
  /// Description:
  /// 
  /// Calls API for sending invite as friend request to a user
  /// 
  /// Returns:
  /// 
  /// - i_successCallback: A callback with a social module friend request model containing the request information.
  /// - i_errorCallback: A callback in the event of scripts failing.
  /// 
  /// </summary>
  public void InviteFriend(GGUserModel i_toUser, string i_friendSource, Action<GGFriendRequestModel> i_successCallback, Action i_errorCallback)
  {
  	//Calling API...
		SendFriendRequestRequest request = new SendFriendRequestRequest(
			i_toUser.Id,
			i_friendSource,
			delegate(SendFriendRequestResponse i_response)
			{
				GGAnalyticsHelper.SendFriendsEvent("add_friend", i_toUser.ServogramId, i_toUser.Tag);
				//Return generated request data
				i_successCallback (convertFriendRequestROToGGFriendRequestModel(i_response.SendFriendRequest, GetMyUserModel(), i_toUser));

				//If user is in user cache, remove
				if(_cachedFindFriendsIdsList.Contains (i_toUser.Id))
				{
					_cachedFindFriendsIdsList = _cachedFindFriendsIdsList.Where(x => !string.IsNullOrEmpty(x) && x != i_toUser.Id).ToList();		
				}
			},
			delegate(GameBackendServiceException ex)
			{
				i_errorCallback();
			}
		);
		
		GameBackend.MDSocialModule.SendFriendRequest(request);
  }

  /// <summary>
  /// Description:
  /// 
  /// Takes the friend request GBS id from request, and calls API for responding to such with a type of response
  /// 
  /// Params:
  /// - i_friendRequest.Id     : GBS object id of friend request
  /// - i_responseType         : Values can be [Accepted | Declined]
  ///                                
  /// Returns:
  /// 
  /// - i_successCallback: A callback in the event of success containing the key of the request that was responded to
  /// - i_errorCallback: A callback in the event of scripts failing
  /// </summary>
	public void RespondFriendRequest(GGFriendRequestModel i_friendRequest, int i_responseType, Action<string> i_successCallback, Action i_errorCallback)
  {
		//Calling API...
		RespondFriendRequestRequest request = new RespondFriendRequestRequest(
			i_friendRequest.RequestKey,
			i_responseType,
			delegate(RespondFriendRequestResponse i_response)
			{
				if(i_responseType == 0)
				{
					_needsRefresh = true;
				}

				//Return generated request data
				i_successCallback (i_response.RequestKey);
			},
			delegate(GameBackendServiceException ex)
			{
				i_errorCallback();
			}
		);
		
		GameBackend.MDSocialModule.RespondFriendRequest(request);
  }

  #region FIND FRIENDS BANK

  public string GetFormattedFindFriendsCooldown()
  {
    return GGEventDefinition.FormatTimeSpan(GetTimeUntilFindFriendsCooldownEnds());
  }

  /// <summary>
  /// Returns the time until the user can get the suggestions new list. Zero if user is not waiting. 
  /// </summary>
  /// <returns>Time until the next suggestion cooldown ends.</returns>
  private TimeSpan GetTimeUntilFindFriendsCooldownEnds()
  {
    DateTime currentTime = DateTime.UtcNow;
    currentTime = currentTime.AddSeconds (GGServices.GetTimerService().RemoteLocalTimeDelta);
    return _timestampOfFindFriendsReset - currentTime;
  }

  /// <summary>
  /// Checks if user need to generate a new "Find Friends" list
  /// </summary>
  private bool IsFindFriendsResetInCooldown()
  {
    return GetTimeUntilFindFriendsCooldownEnds() > TimeSpan.Zero;
  }

  /// <summary>
  /// Sets the timestamp of find friends reset cooldown.
  /// </summary>
  private void ResetFindFriendsCooldown()
  {
		DateTime resetTime = DateTime.UtcNow;
		resetTime = resetTime.AddSeconds (GGServices.GetTimerService().RemoteLocalTimeDelta);
    _timestampOfFindFriendsReset = resetTime.AddDays(1);
  }

  #endregion

  /// <summary>
  /// Description:
  /// 
  /// Calls API for getting user profile by tag
  /// 
  /// Returns:
  /// 
  /// - i_successCallback: A callback containing a simpleUserProfile with user absolute values. It might contain the status of the user found.
  /// - i_errorCallback: A callback in the event of scripts failing
  /// </summary> 
  public void GetUserByTag(string i_tag, Action<GGUserModel> i_successCallback, Action i_errorCallback)
  {
		GetPlayerProfileByTagGBSRequest request = new GetPlayerProfileByTagGBSRequest (
			i_tag,
			delegate(GetPlayerProfileByTagGBSResponse i_response)
			{
					if(i_response.PlayerProfile != null)
					{
						GGUserModel gGUserModel = convertPlayerProfileROToUserModel<GGUserModel> (i_response.PlayerProfile);
						i_successCallback(gGUserModel);
					}
			},
			(exception) => {
					i_errorCallback();
			}
		);

		GameBackend.MDSocialModule.GetPlayerProfileByTag (request);
  }

  public void VisitCamp(GGUserModel i_user,
  											System.Action i_successCallback,
												System.Action i_errorCallback)
  {
  		if(i_user != null)
  		{	
				GameBackend.MDSocialModule.GetPlayerCampData(new GetPlayerCampDataRequest(
							i_user.Id,
							response =>{
								try
									{
										var output = GGCloudSaveManager.SplitMigratedData(new Dictionary<string, string>
										{
											{"Level_Home", response.PlayerHomeSaveData},
											{"_ownedMonsters", response.PlayerMonstersSaveData}
										});
										
										if (output.dataSyncObject != null && 
											output.dataSyncObject.TryGetValue("Level_Home", out GGSyncObject levelSyncObj) && 
											output.dataSyncObject.TryGetValue("_ownedMonsters", out GGSyncObject monstersSyncObj)
											&& levelSyncObj != null 
											&& !levelSyncObj.IsEmpty() 
											&& monstersSyncObj != null 
											&& !monstersSyncObj.IsEmpty())
										{
												var friendCampData = new GGFriendCamp(new SaveData_Level(levelSyncObj),
																													new SaveData_OwnedMonsters(monstersSyncObj));
												Game.Instance.LoadFriendCamp(i_user, friendCampData);
												i_successCallback();
										}
										else if (output.dataBinary != null &&
											output.dataBinary.TryGetValue("Level_Home", out byte[] levelBinary) && 
											output.dataBinary.TryGetValue("_ownedMonsters", out byte[] monstersBinary)
											&& levelBinary != null 
											&& monstersBinary != null)
										{
												var friendCampData = new GGFriendCamp(new SaveData_Level(new GGBinaryReader(levelBinary)),
																													new SaveData_OwnedMonsters(new GGBinaryReader(monstersBinary)));
												Game.Instance.LoadFriendCamp(i_user, friendCampData);
												i_successCallback();
									}
									else
									{
										// Something went terribly wrong!
										GuiManager.ErrorMessage("Failed to load friend camp: data is invalid");
										i_errorCallback();
									}
								}
									catch (Exception e)
								{
									GuiManager.ErrorMessage(e,"Failed to load friend camp: " + e.Message);
									i_errorCallback();
								}
							},
							exc => {
								i_errorCallback();
								}
							)
			);
			}else
			{
			   GuiManager.ErrorMessage("Failed to load friend camp: GetPlayerCampData failed");
               i_errorCallback();
			}  
	}

	private bool IsValidFriendCampData(Dictionary<string, GGSyncObject> saveData)
	{
		return true;
	}

	/// <summary>
	/// Returns the number of social media invites sent. ( Facebook and Kakao )
	/// </summary>
	/// <returns>The social media invites sent.</returns>
	public int GetSocialInvitesSent()
	{
		return this._numberOfInvitesSent;
	}

	/// <summary>
	/// Sets a social media invite as sent.
	/// </summary>
	/// <param name="callback">Callback given <b>true</b> if the invite is first invite sent in 23 hours. callback given <b>false</b> if it's at cooldown.</param>
	public void SocialInviteSent(Action<bool> callback)
	{
		if (IsSocialInviteInCooldown() == false)
		{
			DateTime cooldownTime = DateTime.UtcNow;
			cooldownTime = cooldownTime.AddSeconds (GGServices.GetTimerService().RemoteLocalTimeDelta);
			this._timestampOfInviteReset = cooldownTime.AddHours(23);

			this._numberOfInvitesSent ++;

			if(callback != null) 
			{
				callback(true);
			}
		}
		else
		{
			if(callback != null)
			{
				callback(false);
			}
		}
	}

	/// <summary>
	/// See if the player can claim a social dragon.
	/// </summary>
	/// <returns><c>true</c>, if social dragon should be granted, <c>false</c> otherwise.</returns>
	public bool CanClaimSocialDragon()
	{
		return (_numberOfInvitesSent >= 4);
	}

	/// <summary>
	/// Tries to claim a social dragon.
	/// </summary>
	/// <param name="callback">Callback given <b>true</b> if player has claimed a dragon, given <b>false</b> otherwise.</param>
	public void TryClaimSocialDragon(System.Action<bool> callback)
	{
		if(_numberOfInvitesSent >= 4)
		{
			this._numberOfInvitesSent = 0;
			callback(true);
		}else
		{
			callback(false);
		}
	}

  /// <summary>
  /// Checks if social invites still in cooldown;
  /// </summary>
  /// <returns><c>true</c>, if social invite is in cooldown, <c>false</c> otherwise.</returns>
	public bool IsSocialInviteInCooldown()
	{
		DateTime currentTime = DateTime.UtcNow;
		currentTime = currentTime.AddSeconds (GGServices.GetTimerService().RemoteLocalTimeDelta);
		return (this._timestampOfInviteReset > currentTime);
	}

  /// <summary>
  /// Gets a string with formatted timespan until social invite cooldown ends.
  /// </summary>
  /// <returns>The formatted invite cooldown.</returns>
	public string GetFormattedInviteCooldown()
	{
		DateTime currentTime = DateTime.UtcNow;
    currentTime = currentTime.AddSeconds (GGServices.GetTimerService().RemoteLocalTimeDelta);
    return string.Format(I2.Loc.ScriptLocalization.Script.Friend_Social_Dragon_Come_Back,
    GGEventDefinition.FormatTimeSpan(_timestampOfInviteReset - currentTime));
	}

	public bool NeedsRefresh()
	{
		return _needsRefresh;
	}

  /// <summary>
  /// Check if user has been sent a gift by current player
  /// </summary>
  /// <param name="i_user">I user.</param>
  public bool HasUserBeenSentGift (GGUserModel i_user)
  {
		bool hasUserBeenSentGift = false;
 
			if( i_user != null 
				&& !string.IsNullOrEmpty( i_user.Id ) 
				&& sentGiftRequestListLocalCopy != null
				&& sentGiftRequestListLocalCopy.Count > 0)
			{
				foreach( GGGiftRequestModel giftRequest in sentGiftRequestListLocalCopy )
				{	        
					if( giftRequest != null && giftRequest.To != null && !string.IsNullOrEmpty( giftRequest.To.Id ) &&
						giftRequest.To.Id == i_user.Id)
					{
						return true;	
					}
				}
				
				return hasUserBeenSentGift;
			}

		return hasUserBeenSentGift;
  }

  public int GetRequestCount()
  {
    return 0;    
  }

  public bool HasInviteBeenSent( GGUserModel user )
  {
    return false;
  }

  /// <summary>
  /// Description:
  /// 
  /// Blocks player by calling API for blocking, which will call social script for blocking, which will change friend relationships to blocked for both respectively 
  /// 
  /// Params:
  /// - i_userModel.Id          : GBS Id of user
  /// 
  /// Returns:
  /// 
  /// - i_successCallback: A callback in the event of success
  /// - i_errorCallback: A callback in the event of scripts failing
  /// </summary>
  public void BlockPlayer (GGUserModel i_userModel, Action i_successCallback, Action i_errorCallback)
  {
		if(i_userModel != null)
		{
			GameBackend.MDSocialModule.BlockPlayer(new BlockPlayerRequest(
				i_userModel.Id,
				delegate(BlockPlayerResponse response){ i_successCallback();},
				delegate(GameBackendServiceException ex){ i_errorCallback();}
			)
			);
		}else
		{
			i_errorCallback();
		}
  }

  /// <summary>
  /// Description:
  /// 
  /// Unblocks player by calling API for blocking, which will call social script for unblocking, which will change friend relationships to previous status for both respectively 
  /// 
  /// Params:
  /// - i_userModel.Id          : GBS Id of user
  /// 
  /// Returns:
  /// 
  /// - i_successCallback: A callback in the event of success
  /// - i_errorCallback: A callback in the event of scripts failing
  /// </summary>
  public void UnblockPlayer (GGUserModel i_userModel, Action i_successCallback, Action i_errorCallback)
  {
		if(i_userModel != null)
		{
			GameBackend.MDSocialModule.UnblockPlayer(new UnblockPlayerRequest(
				i_userModel.Id,
				delegate(UnblockPlayerResponse response){ i_successCallback();},
				delegate(GameBackendServiceException ex){ i_errorCallback();}
			)
			);
		}else
		{
			i_errorCallback();
		}
  }

  /// <summary>
  /// Description:
  /// 
  /// Returns a list of NPCs to be used wherever needed
  /// 
  /// Returns:
  /// 
  /// - i_successCallback: A callback with a list of demo user profiles on success where profile contains friend statuses as false by default.
  /// - i_errorCallback: A callback in the event of scripts failing
  /// </summary>
  public void GetNPCs(Action<List<GGUserModel.Friend>> i_successCallback, Action i_errorCallback)
  {
    // Intentionally left blank
  }

  /// <summary>
  /// Description:
  /// 
  /// Caches, updates and returns a list of random Friends. Each time it is called, if cooldown has not reached yet, it returns cached ids for user models fetching api.
  /// 
  /// Returns:
  /// 
  /// - i_successCallback: A callback with a list of demo user profiles on success where profile contains friend statuses as false by default.
  /// - i_errorCallback: A callback in the event of scripts failing
  /// </summary>
  public void GetFindFriendsList(int i_count, Action<List<GGUserModel>> i_successCallback, Action i_errorCallback)
  {
    //If Cooldown still in place return cached USER IDs and call api to return users based on IDs - user model list
    if(IsFindFriendsResetInCooldown())
    {
			if(_cachedFindFriendsIdsList != null && _cachedFindFriendsIdsList.Count > 0)
      {
				GameBackend.MDSocialModule.GetPlayerProfileByIDList(new GetPlayerProfileByIDListGBSRequest(_cachedFindFriendsIdsList, 
				                                                                                           (response) => {
					
					List<GGUserModel> userModels = convertPlayerProfileROListToUserModelList(response.PlayerProfiles);
					
					//And return them as normal
					i_successCallback(userModels);               					
					
				}, (exception) => {
						
					i_errorCallback();					
				}));
        
      }
      else    
      {
        i_successCallback(null);
      }  
    }
    else //Call API, return json user model array and update cache
    {
      GameBackend.MDSocialModule.GetRandomFriendSuggestions(new GetRandomFriendSuggestionsRequest(
        i_count,
        
        delegate(GetRandomFriendSuggestionsResponse i_response)
        {
					List<GGUserModel> userModels = convertPlayerProfileROListToUserModelList(i_response.RandomFriendSuggestions);

          i_successCallback(userModels);
					
					//Cache user list into string ids list
					CacheFindFriendsList(userModels);

					//Start cache cooldown
					ResetFindFriendsCooldown();
        },
        
        delegate(GameBackendServiceException ex)
        {
          i_errorCallback();
        }
      ));
    }
  }

  private void CacheFindFriendsList(List<GGUserModel> users)
  {
	    List<string> ids = new List<string>();

		if(users != null)
		{
			foreach(GGUserModel userModel in users)
		    {
				ids.Add(userModel.Id);
		    }
		}
	    
		_cachedFindFriendsIdsList = ids;  
  }

  public void SetUserShowHideStatus( GGUserModel user, bool isHidden, Action i_successCallback, Action i_errorCallback )
  {
    i_successCallback();
  }

  public bool IsUserHidden(GGUserModel user)
  {
    return false;     
  }

  #endregion

  #region Conversion methods

	private static T convertPlayerProfileROToUserModel<T>(PlayerProfileRO i_playerProfileRO) where T:GGUserModel, new()
  {
    if(i_playerProfileRO != null)
    {
      T userModel = new T();
      
      userModel.Id = i_playerProfileRO.GGClientID;
      userModel.Tag = i_playerProfileRO.PlayerTag;
      userModel.Name = i_playerProfileRO.PlayerName;
      userModel.CampName = i_playerProfileRO.CampName;
      userModel.ProfilePicUrl = i_playerProfileRO.ProfilePictureURL;
      userModel.DragonPower = i_playerProfileRO.MetaProfile.DragonPower;
      userModel.DragonsDiscovered = i_playerProfileRO.MetaProfile.DragonsDiscovered;
      userModel.Score = i_playerProfileRO.MetaProfile.Score;
      userModel.StarCount = i_playerProfileRO.MetaProfile.StarCount;
			userModel.BestLevelId = i_playerProfileRO.MetaProfile.BestLevelId;
       
      return userModel;
    }

    return default (T);
  }

  private static List<GGUserModel> convertPlayerProfileROListToUserModelList(List<PlayerProfileRO> i_playerProfileROList)
  {
    List<GGUserModel> simpleUserProfileList = null;

    if( i_playerProfileROList != null && i_playerProfileROList.Count > 0 )
    {
      simpleUserProfileList = new List<GGUserModel>();
      foreach(PlayerProfileRO profileRO in i_playerProfileROList)
      {
        simpleUserProfileList.Add( convertPlayerProfileROToUserModel < GGUserModel > (profileRO) );
      }
        
      return simpleUserProfileList;    
    }

    return simpleUserProfileList;    
  }
  
  private static List<GGUserModel.Friend> convertFriendPlayerProfileListROToUserModelList(List<FriendPlayerProfileRO> i_playerProfileROList)
  {
		List<GGUserModel.Friend> simpleUserProfileList = null;
    
    if( i_playerProfileROList != null && i_playerProfileROList.Count > 0 )
    {
      simpleUserProfileList = new List<GGUserModel.Friend>();
      foreach(FriendPlayerProfileRO profileRO in i_playerProfileROList)
      {
        if(profileRO.ProfileData != null)
        {
          GGUserModel.Friend simpleUserProfile = convertPlayerProfileROToUserModel< GGUserModel.Friend > (profileRO.ProfileData);
          simpleUserProfile.Source = profileRO.Source;
          simpleUserProfile.Status = profileRO.Status;
          simpleUserProfile.ProfileType = profileRO.ProfileData.ProfileType;
          simpleUserProfileList.Add( simpleUserProfile );        
        }
      }
            
      return simpleUserProfileList;    
    }

    return simpleUserProfileList;    
  }

  private static GGFriendRequestModel convertFriendRequestROToGGFriendRequestModel( SendFriendRequestRO i_sendFriendRequestRO, GGUserModel i_from, GGUserModel i_to )
  {
    GGFriendRequestModel friendRequest = null;

    if(i_sendFriendRequestRO != null )
    {
      friendRequest = new GGFriendRequestModel(i_from, i_to, 
                                         i_sendFriendRequestRO.RequestKey, 
                                         i_sendFriendRequestRO.Source, 
                                         i_sendFriendRequestRO.Status);
    }

    return friendRequest;    
  }

  private static GGGiftRequestModel convertGiftRequestROToGGGiftRequestModel( GiftRequestRO i_giftRequestRO, GGUserModel i_ownUser )
  {
		GGGiftRequestModel giftRequest = null;
    
    if(i_giftRequestRO != null )
    {
			giftRequest = new GGGiftRequestModel( 
				convertPlayerProfileROToUserModel<GGUserModel>(i_giftRequestRO.ParticipantPlayerProfile), 
				i_ownUser,
				i_giftRequestRO.RequestKey,
				i_giftRequestRO.GiftID
			);
    }
    
    return giftRequest;    
  }
  
	private static List<GGGiftRequestModel> convertGiftRequestROListToGGGiftRequestModelList( List<GiftRequestRO> i_giftRequestROList, GGUserModel i_ownUser )
  {
		List<GGGiftRequestModel> giftRequestList = null;
    
    if( i_giftRequestROList != null && i_giftRequestROList.Count > 0 )
    {
      giftRequestList = new List<GGGiftRequestModel>();
      foreach( GiftRequestRO requestRO in i_giftRequestROList )
      {
				giftRequestList.Add( convertGiftRequestROToGGGiftRequestModel(requestRO, i_ownUser) );
      }
            
      return giftRequestList;    
    }
    
    return giftRequestList;    
  }

  private static GGFriendRequestModel convertActiveFriendRequestROToGGFriendRequestModel( ActiveFriendRequestRO i_activeFriendRequestRO, GGUserModel i_ownUser )
  {
		GGFriendRequestModel friendRequest = null;
    
    if(i_activeFriendRequestRO != null )
    {
			friendRequest = new GGFriendRequestModel(convertPlayerProfileROToUserModel<GGUserModel>(i_activeFriendRequestRO.RequesterPlayerProfile), 
                                                i_ownUser,
                                                i_activeFriendRequestRO.RequestKey,
                                                i_activeFriendRequestRO.FriendSource,
                                                i_activeFriendRequestRO.RequestStatus);
    }
    
    return friendRequest;            
  }
  
  private static List<GGFriendRequestModel> convertActiveFriendRequestROListToGGFriendRequestModelList( List<ActiveFriendRequestRO> i_activeFriendRequestROList, GGUserModel i_ownUser  )
  {
    List<GGFriendRequestModel> simpleFriendRequestList = null;
    
    if( i_activeFriendRequestROList != null && i_activeFriendRequestROList.Count > 0 )
    {
      simpleFriendRequestList = new List<GGFriendRequestModel>();
      foreach(ActiveFriendRequestRO requestRO in i_activeFriendRequestROList)
      {
				simpleFriendRequestList.Add( convertActiveFriendRequestROToGGFriendRequestModel(requestRO, i_ownUser) );
      }

      return simpleFriendRequestList;    
    }
    
    return simpleFriendRequestList;    
  }
  #endregion

	#region ISocialModuleFacebookService implementation

	/// <summary>
	/// Links the facebook account of this user. Used to indentify the user on a new device.
	/// <param name="callback">Callback, given <b>true</b> when the linking succeeded, giben <b>false</b> otherwhise.</param>
	/// </summary>
	public void LinkFacebook(System.Action<bool> callback)
	{
		// Intentionally left blank.

		if (callback != null)
			callback (true);
	}

	public void SetAsSecondaryDevice(string tag, System.Action<bool> callback){
		// Intentionally left blank.

		if (callback != null)
			callback (true);
	}

	public void HijackFacebookLink(System.Action<bool> callback){
		// Intentionally left blank.

		if (callback != null)
			callback (true);
	}

	#endregion

	public bool IsSuggestionsCacheExpired()
	{
		return false;
	}
}
}
