/*
 * Runs the friends feature against a Nakama backend. It authenticates through a shared session,
 * keeps the player's own model, a friend book and a notification book in memory, and answers the
 * UI through success and error callbacks. Requests go to GGNakamaFriendApi or the Nakama client,
 * and local state changes only after the server reports success. Start triggers authentication,
 * which loads the player and their gift and invite metadata; several members fall back to defaults
 * while no player is loaded. Friend requests and gifts arrive as server notifications and are
 * matched against the friend book, which is fetched first when stale. Hidden friends and a
 * friend-suggestion cache that expires after four hours are stored in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Newtonsoft.Json;
using Nakama;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.MergeDragons.BrataRen.Friends
{
    public class GGNakamaFriendService : ISocialModuleFriendService, global::BrataRen.Framework.Services.IService
    {
        private GGNakamaSessionApi _sessionApi;
        private GGNakamaFriendApi _friendApi;
        /// <summary>
        /// Key under which the player's tag is written to the game database after each successful
        /// authentication.
        /// </summary>
        public const  string       FRIEND_TAG_USERPREF = "FRIEND_TAG";
        /// <summary>
        /// Most gifts counted in one gifting period; the gift helpers compare the player's
        /// GiftsSent against it.
        /// </summary>
        private const int          GIFT_LIMIT          = 5;
        /// <summary>
        /// Number of social invites needed before the social dragon can be claimed; a claim deducts
        /// this many from InvitesSent.
        /// </summary>
        private const int          INVITE_LIMIT        = 4;

        /// <summary>
        /// The signed-in player, built in Authenticate; null before authentication, after a failed
        /// session and after Logout, which many members check before use.
        /// </summary>
        private                 GGUserModel.Player        _myUser;
        /// <summary>
        /// Set only after the player and their metadata have loaded without error; cleared on
        /// failure and on Logout.
        /// </summary>
        private                 bool                      _isAuthenticated;
        private                 NotificationsBook         _notifications;
        /// <summary>
        /// Paging cursor from the last successful notification fetch, passed back on the next fetch
        /// so the server continues from there.
        /// </summary>
        private string _notificationCursor;
        private                 FriendsBook               _friendsBook;


        /// <summary>
        /// The friend API is built on the same session API, so both use the session that
        /// Authenticate establishes.
        /// </summary>
        public GGNakamaFriendService(GGNakamaSessionApi sessionApi)
        {
            _sessionApi = sessionApi;
            _friendApi = new GGNakamaFriendApi(this._sessionApi);
            _friendsBook = new FriendsBook();
            _notifications = new NotificationsBook();
        }

        public void Awake()
        {
        }

        /// <summary>
        /// The returned task is not awaited, so Start returns before authentication finishes and
        /// IsAuthenticated stays false until it completes.
        /// </summary>
        public void Start()
        {
            Authenticate();
        }

        public void Destroy()
        {
        }


        /*****************************************************************
         *-------- Interface Implementations ----------------------------
         *
         * ***************************************************************/

        public bool IsAuthenticated()
        {
            return this._isAuthenticated;
        }

        /// <summary>
        /// Wraps the task-based Authenticate for callback callers; the callback receives true only
        /// when both the session and the player metadata loaded.
        /// </summary>
        public async void Authenticate( Action<bool> callback )
        {
            callback?.Invoke( await Authenticate() );
        }

        /// <summary>
        /// Child mode always turns the feature off; otherwise the database flag decides, using the
        /// configured default when the flag is absent.
        /// </summary>
        public bool IsSocialModuleEnabled()
        {
            return !MergeDragonsAppConfig.CHILD_MODE_ON && 
                   GGServices.GetDB().GetBool( MDConsts.FRIENDS_ENABLED_FIELD, MDConsts.FRIENDS_ENABLED_DEFAULT );
        }

        public GGUserModel.Player GetMyUserModel()
        {
            return this._myUser;
        }

        /// <summary>
        /// A camp profile counts as set once SetProfileInfo, or the account data, has given the
        /// player a non-empty camp name.
        /// </summary>
        public bool HasCampProfileBeenSet()
        {
            return _myUser != null && !string.IsNullOrEmpty( _myUser.CampName );
        }
        

        /// <summary>
        /// The stats are sent to the server first; the cached player model is updated only if the
        /// server accepts them, so a failure leaves the old local values.
        /// </summary>
        public void SetUserStats( int i_dragonPower, int i_starCount, int i_score, int i_dragonsDiscovered,
                                  string i_bestLevelId                                                     , Action i_successCallback,
                                  Action i_errorCallback )
        {
            _friendApi.UpdateStats( new GGNakamaFriendApi.Payload.Stats
            {
                score = i_score, stars = i_starCount, dragons_discovered = i_dragonsDiscovered,
                dragon_power = i_dragonPower, best_level = i_bestLevelId
            }, success =>
            {
                // With no player loaded the server call can still succeed; then only the success
                // callback runs and no local model is touched.
                if ( success && _myUser != null )
                {
                    _myUser.DragonPower = i_dragonPower;
                    _myUser.StarCount = i_starCount;
                    _myUser.Score = i_score;
                    _myUser.DragonsDiscovered = i_dragonsDiscovered;
                    _myUser.BestLevelId = i_bestLevelId;
                }
                if ( success ) i_successCallback?.Invoke(); else i_errorCallback?.Invoke();
            } );
        }

        /// <summary>
        /// The camp name is used both as the display name and as the camp name, and local fields
        /// change only after the server confirms.
        /// </summary>
        public void SetProfileInfo( string      i_campName, string i_profilePicUrl,
                                    Action      i_successCallback,
                                    Action i_errorCallback )
        {
            _friendApi.UpdateInfo( i_campName, i_profilePicUrl, success =>
            {
                if ( success && _myUser != null )
                {
                    _myUser.Name = i_campName;
                    _myUser.CampName = i_campName;
                    _myUser.ProfilePicUrl = i_profilePicUrl;
                }
                if ( success ) i_successCallback?.Invoke(); else i_errorCallback?.Invoke();
            } );
        }

        /// <summary>
        /// Routes camp visits through the Nakama path rather than the other backend path defined
        /// below.
        /// </summary>
        public void VisitCamp( GGUserModel i_user, Action i_successCallback, Action i_errorCallback )
        {
            VisitCampNakama( i_user, i_successCallback, i_errorCallback );
        }

        /// <summary>
        /// Fetches the friend's camp and dragon save strings, converts them into a camp, and hands
        /// it to the game to load; a failed response or unreadable data ends in the error callback.
        /// </summary>
        private async void VisitCampNakama( GGUserModel i_user, Action i_successCallback, Action i_errorCallback )
        {
            var response = await _friendApi.VisitFriend( i_user.Id );
            var friendCamp = response.success ? ProcessFriendCamp( response.data.camp, response.data.dragons ) : null;
            if ( friendCamp != null )
            {
                global::Game.Instance.LoadFriendCamp( i_user, friendCamp );
                i_successCallback?.Invoke();
            }
            else
            {
                i_errorCallback?.Invoke();
            }
        }

        /// <summary>
        /// Same flow as VisitCampNakama but through GameBackend's social module, identified by the
        /// user's ServogramId instead of the Nakama id.
        /// </summary>
        private void VisitCampGS( GGUserModel i_user, Action i_successCallback, Action i_errorCallback )
        {
            GameBackend.MDSocialModule.GetPlayerCampData(
                new GetPlayerCampDataRequest(i_user.ServogramId
                , ( response ) => {
                    var friendCamp = ProcessFriendCamp( response.PlayerHomeSaveData, response.PlayerMonstersSaveData );
                    if (friendCamp != null)
                    {
                        global::Game.Instance.LoadFriendCamp( i_user, friendCamp );
                        i_successCallback ();
                    }
                    else
                    {
                        i_errorCallback ();
                    }
                },
                ( playerDataError ) => {
                    i_errorCallback ();
                } ) );
        }
        /// <summary>
        /// Converts a friend's camp and owned-dragons save strings into a GGFriendCamp, or returns
        /// null after showing an error when the data cannot be read.
        /// </summary>
        private GGFriendCamp ProcessFriendCamp( string camp    ,
                                                string dragons )
        {
            try
            {
                // The two strings are passed as a small save-file map so that the cloud-save
                // splitter can tell whether each entry is sync-object data or binary data.
                GGCloudSaveManager.CloudSaveSplitData splitData = GGCloudSaveManager.SplitMigratedData(
                    new Dictionary<string, string>()
                    {
                        { "Level_Home", camp }, { "_ownedMonsters", dragons }
                    } );
                
                // Sync-object data is preferred, and both entries must be present and non-empty;
                // one empty entry drops through to the binary check.
                if ( splitData.dataSyncObject != null &&
                     splitData.dataSyncObject.TryGetValue( "Level_Home", out GGSyncObject campObj ) &&
                     splitData.dataSyncObject.TryGetValue( "_ownedMonsters", out GGSyncObject dragonsObj ) &&
                     campObj != null && !campObj.IsEmpty() &&
                     dragonsObj != null && !dragonsObj.IsEmpty() )
                {
                    return new GGFriendCamp( new SaveData_Level(campObj),
                                             new SaveData_OwnedMonsters(dragonsObj));
                }
                else if ( splitData.dataBinary != null &&
                          splitData.dataBinary.TryGetValue( "Level_Home", out byte[] campBytes ) &&
                          splitData.dataBinary.TryGetValue( "_ownedMonsters", out byte[] dragonsBytes ) &&
                          campBytes != null && dragonsBytes != null )
                {
                    return new GGFriendCamp( new SaveData_Level( new GGBinaryReader( campBytes ) ),
                                             new SaveData_OwnedMonsters( new GGBinaryReader( dragonsBytes ) ) );
                }
                else
                {
                    GuiManager.ErrorMessage( "Failed to load friend camp: data is invalid" );
                    return null;
                }
            }
            catch ( Exception ex )
            {
                GuiManager.ErrorMessage( ex, "Failed to load friend camp: " + ex.Message );
                return null;
            }
        }

        /// <summary>
        /// A successful lookup that returns no user is reported as an error, so the success
        /// callback always receives a user.
        /// </summary>
        public void GetUserByTag( string tag, Action<GGUserModel> i_successCallback, Action i_errorCallback )
        {
            _friendApi.FindUser( tag, ( success, user ) =>
            {
                if ( success && user != null ) i_successCallback?.Invoke( user ); else i_errorCallback?.Invoke();
            } );
        }

        /// <summary>
        /// Error code -2 comes from the local checks; any other code passed to the error callback
        /// is the server's non-zero status code.
        /// </summary>
        public void SendGiftToUser( GGUserModel       i_user, GGGiftModel i_gift,
                                    Action            i_successCallback,
                                    Action<int> i_errorCallback )
        {
            // -2: this gift cannot be sent (no gift left in this period, or this friend already got one)
            if ( i_user == null || i_gift == null || _myUser == null || GetNumberOfGiftsLeftToSend() <= 0 || HasUserBeenSentGift( i_user ) )
            {
                i_errorCallback?.Invoke( -2 );
                return;
            }

            _friendApi.SendGift( i_user.Id, i_gift.GiftId, response =>
            {
                if ( response.status_code != 0 )
                {
                    i_errorCallback?.Invoke( response.status_code );
                    return;
                }
                // Whether a new period starts is decided when the server confirms the gift, not
                // when the gift is requested.
                if ( IsGiftingCooldownExpired() )
                {
                    // A new gifting period starts with this gift
                    _myUser.GiftRecipients.Clear();
                    // The server's reset time is in milliseconds and is divided by 1000 to get
                    // Unix seconds; without it the period is set to end one day from now, also in
                    // Unix seconds.
                    var resetTimestamp = response.payload?["reset_timestamp"];
                    _myUser.GiftResetTimestamp = resetTimestamp != null
                        ? (long) ((long) resetTimestamp / 1000f)
                        : (long) (GGDate.UtcNow().AddDays( 1 ) - new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc )).TotalSeconds;
                }
                // Recording the recipient is what lets HasUserBeenSentGift block a second gift to
                // the same friend in this period.
                _myUser.GiftRecipients.Add( i_user.Id );
                i_successCallback?.Invoke();
            } );
        }

        /// <summary>
        /// Sends a friend request; on success the target is recorded as pending and removed from
        /// the cached suggestions so the find-friends list stops showing them.
        /// </summary>
        public void InviteFriend(GGUserModel i_toUser, string i_friendSource, Action<GGFriendRequestModel> i_successCallback, Action i_errorCallback)
        {
            if ( i_toUser == null || string.IsNullOrEmpty( i_toUser.Id ) )
            {
                i_errorCallback?.Invoke();
                return;
            }
            _friendApi.AddFriend( i_toUser.Id, success =>
            {
                if ( !success )
                {
                    i_errorCallback?.Invoke();
                    return;
                }
                // FriendsBook.AddPending uses Dictionary.Add, which throws on a duplicate id, so
                // the pending check must come first.
                if ( !_friendsBook.IsPending( i_toUser.Id ) )
                    _friendsBook.AddPending( i_toUser );
                RemoveCachedSuggestion( i_toUser.Id );
                // The returned request model has an empty request key, because no notification id
                // exists on the sender's side.
                i_successCallback?.Invoke( new GGFriendRequestModel( _myUser, i_toUser, string.Empty, i_friendSource, 0 ) );
            } );
        }
        
        public void BlockPlayer( GGUserModel i_userModel, Action i_successCallback, Action i_errorCallback )
        {
            SetBlocked( i_userModel, true, i_successCallback, i_errorCallback );
        }

        public void UnblockPlayer( GGUserModel i_userModel, Action i_successCallback, Action i_errorCallback )
        {
            SetBlocked( i_userModel, false, i_successCallback, i_errorCallback );
        }

        /// <summary>
        /// Blocking and unblocking share this callback; the local friend's flag is updated only if
        /// that user is in the loaded friend list.
        /// </summary>
        private void SetBlocked( GGUserModel i_userModel, bool i_blocked, Action i_successCallback, Action i_errorCallback )
        {
            if ( i_userModel == null )
            {
                i_errorCallback?.Invoke();
                return;
            }
            Action<bool> done = success =>
            {
                if ( success )
                {
                    var friend = _friendsBook.GetFriendById( i_userModel.Id );
                    if ( friend != null )
                        friend.IsBlocked = i_blocked;
                    i_successCallback?.Invoke();
                }
                else
                {
                    i_errorCallback?.Invoke();
                }
            };
            if ( i_blocked ) _friendApi.BlockUser( i_userModel.Id, done ); else _friendApi.UnblockUser( i_userModel.Id, done );
        }

        /// <summary>
        /// Returns, at once, a fixed list holding one built-in friend, with no server call.
        /// </summary>
        public void GetNPCs( Action<List<GGUserModel.Friend>> i_successCallback, Action i_errorCallback )
        {
            i_successCallback( new List<GGUserModel.Friend>()
            {
                new GGUserModel.Friend()
                {
                    Id = "10000000000000000000000000000001",

                    ServogramId = "10000000000000000000000000000001",

                    ProfileType = 1,

                    Tag = "AAAAAAAAAA",

                    ProfilePicUrl = "Profile_picture_7",

                    Name = "Kala's Camp",

                    CampName = "Kala's Camp",

                    BestLevelId = string.Empty,

                    DragonPower = 500,

                    DragonsDiscovered = 1000,

                    IsBlocked = false,

                    IsHidden = false,

                    Score = 500,

                    StarCount = 500
                }
            } );
        }

        /// <summary>
        /// Serves friend suggestions from the PlayerPrefs cache while its four-hour window is open;
        /// otherwise it fetches fresh suggestions and restarts the window.
        /// </summary>
        public void GetFindFriendsList( int i_count, Action<List<GGUserModel>> i_successCallback,
                                        Action     i_errorCallback )
        {
            if ( !IsSuggestionsCacheExpired() )
            {
                // The cache holds only as many users as the call that filled it asked for, so a
                // larger count inside the window still returns at most that many.
                i_successCallback?.Invoke( ReadCachedSuggestions().Take( i_count ).ToList() );
                return;
            }
            _friendApi.FindSuggestions( ( success, users ) =>
            {
                if ( !success || users == null )
                {
                    i_errorCallback?.Invoke();
                    return;
                }
                // Null or disabled users, the player themself, existing friends and anyone already
                // in the pending map, in either direction, are dropped before the count is
                // applied.
                GGUserModel[] suggestions = users.Where( u => u != null && !u.Disabled && u.Id != _myUser?.Id &&
                                                              !_friendsBook.IsFriend( u.Id ) && !_friendsBook.IsPending( u.Id ) )
                                                 .Take( i_count ).ToArray();
                CacheSuggestions( suggestions );
                ResetSuggestionsCampTimestamp();
                i_successCallback?.Invoke( suggestions.ToList() );
            } );
        }



        /***************
         *    Requests
         * ************/

        public int GetRequestCount()
        {
            // Counts gift and friend-request notifications currently held, which is only what the
            // last GetRequestsList refresh loaded.
            return this._notifications.GetCount();
        }

        public bool HasInviteBeenSent(GGUserModel user)
        {
            if (user == null || string.IsNullOrEmpty(user.Id))
                return false;

            // The pending map holds both sent and received invites, so this is also true for a
            // user who has sent the player a request.
            return this._friendsBook.IsPending(user.Id);
        }
        public int GetSocialInvitesSent()
        {
            // Zero while no player is loaded.
            return this._myUser?.InvitesSent ?? 0;
        }

        /// <summary>
        /// On success the invite counter goes up by one and the invite reset time is taken from the
        /// server's millisecond timestamp, converted to Unix seconds.
        /// </summary>
        public void SocialInviteSent( Action<bool> callback )
        {
                this._friendApi.SendSocialNetworkInvite((success, timestamp) =>
                {
                    if (success && _myUser != null)
                    {
                        this._myUser.InvitesSent++;
                        this._myUser.InviteResetTimestamp = (long) (timestamp / 1000f);
                        callback?.Invoke(true);
                    }
                    else
                    {
                        callback?.Invoke(false);
                    }
                });
        }

        public void SetUserShowHideStatus(GGUserModel user, bool isHidden, Action i_successCallback, Action i_errorCallback)
        {
            if ( user == null || string.IsNullOrEmpty( user.Id ) )
            {
                i_errorCallback?.Invoke();
                return;
            }
            // Hiding is the player's own choice, kept on the device
            List<string> hidden = ReadHiddenFriends();
            hidden.Remove( user.Id );
            if ( isHidden )
                hidden.Add( user.Id );
            // The whole hidden list is rewritten as a JSON array and saved right away, so it lasts
            // across sessions without any server call.
            PlayerPrefs.SetString( "__friends_hidden", JsonConvert.SerializeObject( hidden ) );
            PlayerPrefs.Save();
            var friend = _friendsBook.GetFriendById( user.Id );
            if ( friend != null )
                friend.IsHidden = isHidden;
            i_successCallback?.Invoke();
        }

        public bool IsUserHidden( GGUserModel user )
        {
            return user != null && ReadHiddenFriends().Contains( user.Id );
        }

        /// <summary>
        /// Returns an empty list when nothing has been stored; GetFriendLists uses this list to set
        /// IsHidden on every friend.
        /// </summary>
        private List<string> ReadHiddenFriends()
        {
            string json = PlayerPrefs.GetString( "__friends_hidden", null );
            return string.IsNullOrEmpty( json ) ? new List<string>() : JsonConvert.DeserializeObject<List<string>>( json );
        }

        /// <summary>
        /// Recipients are looked up while the gift period is still running or while GiftsSent is
        /// zero or below; otherwise this returns false.
        /// </summary>
        public bool HasUserBeenSentGift( GGUserModel user )
        {
            if ( user == null )
                return false;

            if (!IsGiftingCooldownExpired() || GetGiftsRemaining() >= GIFT_LIMIT)
            {
                // When no player is loaded the lifted comparison against a null count is false, so
                // the loop does not run and the result is false.
                for (int i = 0; i < this._myUser?.GiftRecipients.Count; i++)
                {
                    if (string.Equals(this._myUser.GiftRecipients[i], user.Id))
                        return true;
                }
            }
            return false;
        }

        public bool IsGiftingInCooldown()
        {
            return GetGiftsRemaining() < GIFT_LIMIT && !IsGiftingCooldownExpired();
        }

        /// <summary>
        /// True once the current UTC time passes the stored gift reset time, read as Unix seconds.
        /// </summary>
        private bool IsGiftingCooldownExpired()
        {
            try
            {
                DateTime cooldownTime = GGDate.FromUnixTime( _myUser.GiftResetTimestamp );
                return DateTime.UtcNow.Ticks > cooldownTime.Ticks;
            }
            catch ( Exception ex )
            {
                GuiManager.ErrorMessage( ex );
                return false;
            }
        }
        /// <summary>
        /// Builds the localized label for the gift countdown; the time left is clamped to zero once
        /// the reset time has passed.
        /// </summary>
        public string GetFormattedGiftCooldown()
        {
            // use the cooldown time for gifts not invites
            if ( _myUser == null )
                return string.Empty;
            
            DateTime cooldownTime = GGDate.FromUnixTime( _myUser.GiftResetTimestamp );
            float secondsLeft = 0f;
            if ( DateTime.UtcNow.Ticks < cooldownTime.Ticks )
            {
                secondsLeft = (float) (cooldownTime - DateTime.UtcNow).TotalSeconds;
            }
            return string.Format( I2.Loc.ScriptLocalization.Script.Event_Camp_Side_Button_Before,
                                  "\n" + Timer.GetDisplayString( secondsLeft ) );
        }

        /// <summary>
        /// Example with GiftsSent = 2: GetGiftsRemaining gives 3; during a running period 3 is
        /// returned, and after it ends the full limit of 5 is returned. With GiftsSent = 0 the
        /// result is 5 either way.
        /// </summary>
        public int GetNumberOfGiftsLeftToSend()
        {
            var sent = GetGiftsRemaining();
            if ( sent >= GIFT_LIMIT || !IsGiftingCooldownExpired() )
                return sent;

            return GIFT_LIMIT;
        }

        /// <summary>
        /// GIFT_LIMIT minus GiftsSent, floored at zero, with zero gifts sent assumed when no player
        /// is loaded; for example, 7 sent gives 0.
        /// </summary>
        private int GetGiftsRemaining()
        {
            return Mathf.Max(GIFT_LIMIT - (_myUser?.GiftsSent ?? 0), 0);
        }

        public bool IsSocialInviteInCooldown()
        {
            // False when no player is loaded, because the lifted comparison with null fails;
            // otherwise true while the invite reset time is in the future.
            return this._myUser?.InviteResetTimestamp != null && GGDate.FromUnixTime( this._myUser.InviteResetTimestamp ) > DateTime.UtcNow;
        }
        
        /// <summary>
        /// Shows zero once the suggestion cache has expired, otherwise the seconds left until the
        /// stored expiry time.
        /// </summary>
        public string GetFormattedFindFriendsCooldown()
        {
            if ( IsSuggestionsCacheExpired() )
            {
                return Timer.GetDisplayString(0f);
            }
            else
            {
                return Timer.GetDisplayString((float)(GetSuggestionTimestamp() - DateTime.UtcNow).TotalSeconds);
            }
        }

        /// <summary>
        /// Formats the time from now until the invite reset time into the localized come-back text;
        /// nothing is clamped here.
        /// </summary>
        public string GetFormattedInviteCooldown()
        {
            if ( _myUser == null )
                return string.Empty;

            var resetTimestamp = this._myUser.InviteResetTimestamp;
            DateTime resetDateTime = GGDate.FromUnixTime( resetTimestamp );
            return string.Format( I2.Loc.ScriptLocalization.Script.Friend_Social_Dragon_Come_Back,
                                  GGEventDefinition.FormatTimeSpan( resetDateTime - DateTime.UtcNow ) );
        }

        /// <summary>
        /// False when no player is loaded; for example, 3 invites gives false and 4 or more gives
        /// true.
        /// </summary>
        public bool CanClaimSocialDragon()
        {
            return this._myUser?.InvitesSent >= INVITE_LIMIT;
        }

        /// <summary>
        /// The local check runs first so that no server call is made when too few invites have been
        /// sent.
        /// </summary>
        public void TryClaimSocialDragon( Action<bool> callback )
        {
            if ( !CanClaimSocialDragon() )
            {
                callback?.Invoke( false );
                return;
            }
            _friendApi.ClaimSocialReward( success =>
            {
                if ( success && _myUser != null )
                {
                    _myUser.RewardsClaimed++;
                    // After a claim, invites beyond the limit carry over; for example, 6 sent
                    // becomes 2, and the value never drops below 0.
                    _myUser.InvitesSent = Math.Max( 0, _myUser.InvitesSent - INVITE_LIMIT );
                }
                callback?.Invoke( success );
            } );
        }
        
        
        
        
        
        
        
        /// <summary>
        /// Returns an empty list when nothing has been cached; otherwise the users written by
        /// CacheSuggestions.
        /// </summary>
        private List<GGUserModel> ReadCachedSuggestions()
        {
            string json = PlayerPrefs.GetString( "__friends_cache", null );
            if ( string.IsNullOrEmpty( json ) )
                return new List<GGUserModel>();
            else
                return JsonConvert.DeserializeObject<List<GGUserModel>>( json );
        }

        private void CacheSuggestions( GGUserModel[] users )
        {
            string json = JsonConvert.SerializeObject( users );
            PlayerPrefs.SetString( "__friends_cache", json );
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Removes both the cached users and their expiry, so the next GetFindFriendsList call
        /// treats the cache as expired and fetches again.
        /// </summary>
        private void ClearSuggestionCache()
        {
            PlayerPrefs.DeleteKey( "__friends_cache" );
            PlayerPrefs.DeleteKey( "__friends_cache_timestamp" );
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Only the first matching entry is removed, and the cache is rewritten only when a match
        /// was found.
        /// </summary>
        private void RemoveCachedSuggestion( string userId )
        {
            List<GGUserModel> list = ReadCachedSuggestions();
            for ( int i = 0; i < list.Count; i++ )
            {
                if ( list[i].Id == userId )
                {
                    list.RemoveAt( i );
                    CacheSuggestions( list.ToArray() );
                    break;
                }
            }
        }

        /// <summary>
        /// Stores the expiry as UTC ticks four hours ahead; IsSuggestionsCacheExpired compares
        /// against this value.
        /// </summary>
        private void ResetSuggestionsCampTimestamp()
        {
            PlayerPrefs.SetString( "__friends_cache_timestamp", DateTime.UtcNow.AddHours( 4 ).Ticks.ToString() );
        }

        public bool IsSuggestionsCacheExpired()
        {
            return DateTime.UtcNow.Ticks > GetSuggestionTimestamp().Ticks;
        }

        /// <summary>
        /// A missing or unparsable value gives DateTime.MinValue, which IsSuggestionsCacheExpired
        /// treats as expired.
        /// </summary>
        private DateTime GetSuggestionTimestamp()
        {
            if ( !long.TryParse( PlayerPrefs.GetString( "__friends_cache_timestamp", null ), out long ticks ) )
                return DateTime.MinValue;

            return new DateTime( ticks );
        }






        /// <summary>
        /// Opens the Nakama session, builds the player from the account, and overlays the invite
        /// and gift state from the friend metadata; the player is published only after every step
        /// has succeeded.
        /// </summary>
        private async Task<bool> Authenticate()
        {
            if (await _sessionApi.Authenticate())
            {
                try
                {
                    IApiUser account = this._sessionApi.account.User;
                    GGUserModel.Player playerModel = GGUserModel.FromApiUser<GGUserModel.Player>( account );
                    GGNakamaFriendApi.Payload.Metadata metaData = await this._friendApi.GetMetadata();
                    playerModel.InvitesSent = metaData.invite.invites_sent;
                    // The metadata timestamps are in milliseconds and are divided by 1000 to get
                    // the Unix seconds that GGDate.FromUnixTime reads elsewhere.
                    playerModel.InviteResetTimestamp = (long) (metaData.invite.reset_timestamp / 1000f);
                    playerModel.RewardsClaimed = metaData.invite.rewards_claimed;
                    playerModel.GiftResetTimestamp = (long) (metaData.gifts.reset_timestamp / 1000f);
                    // Recipients are rebuilt from the server list so that only the gift period
                    // stored on the server counts.
                    playerModel.GiftRecipients.Clear();
                    if ( metaData.gifts.recipients != null && metaData.gifts.recipients.Length != 0 )
                        playerModel.GiftRecipients.AddRange( metaData.gifts.recipients );
                    this._myUser = playerModel;
                    this._isAuthenticated = true;
                    // The tag is also written to the game database under FRIEND_TAG_USERPREF for
                    // code that reads it outside this service.
                    GGServices.GetDB().SetString( FRIEND_TAG_USERPREF, playerModel.Tag, true );
                    return true;
                }
                catch ( Exception e )
                {
                    this._isAuthenticated = false;
                    Debug.LogException( e );
                    return false;
                }
            }
            else
            {
                this._myUser = null;
                this._isAuthenticated = false;
                return false;
            }
        }


        /// <summary>
        /// Links the player's current Facebook token to this session; any exception is logged and
        /// reported as false.
        /// </summary>
        public async void LinkFacebook( Action<bool> callback )
        {
            try
            {
                await _LinkFacebook();
                callback?.Invoke( true );
            }
            catch ( Exception e )
            {
                Debug.LogWarning( "[Nakama] Linking Facebook failed: " + e.Message );
                callback?.Invoke( false );
            }
        }

        private async Task _LinkFacebook()
        {
            await _sessionApi.client.LinkFacebookAsync( _sessionApi.session, FacebookToken() );
        }

        /// <summary>
        /// Resets all in-memory friend, notification and player state and the suggestion cache, so
        /// a later Authenticate starts from nothing.
        /// </summary>
        private void Logout()
        {
            this._isAuthenticated = false;
            this._sessionApi.Invalidate();
            this._friendsBook.Clear();
            this._notifications.Clear();
            ClearSuggestionCache();
            this._myUser = null;
        }



        /// <summary>
        /// Applies one page of notifications to the books; it returns false only when the missing
        /// senders of friend requests could not be fetched.
        /// </summary>
        private async Task<bool> ParseNotifications( IApiNotification[] notifications )
        {
            NotificationCategory category = CategorizeNotifications( notifications );

            // Accepted invites move from pending to friends only after their notifications are
            // consumed on the server, so a failed consume leaves them pending.
            if ( category.acceptedInvites.Count > 0 )
            {
                IEnumerable<string> userIds = category.acceptedInvites.Select( i => i.friendId );
                if ( await this._friendApi.ConsumeNotifications( category.acceptedInvites.Select(
                                                                     i => i.notificationId ) ) )
                {
                    foreach ( var userId in userIds )
                    {
                        this._friendsBook.AcceptPending( userId );
                    }
                }
            }

            // A gift is kept only if its sender is in the loaded friend list, which is why
            // GetRequestsList loads friends before reading notifications.
            foreach ( var gift in category.gifts )
            {
                GGUserModel.Friend user = this._friendsBook.GetFriendById( gift.SenderID );
                if ( user != null )
                {
                    gift.From = user;
                    _notifications.Add(gift);
                }
                else
                {
                    Debug.LogError( string.Format( "[Nakama] Received a gift but failed to find friend ID={0}, gift={1}",
                                                   gift.SenderID, gift.GiftID ) );
                }
            }

            // Senders not yet in the pending map are fetched and added, so every request can carry
            // the sender's user model.
            if ( category.pendingInvites.Count > 0 )
            {
                string[] missingUsers = category.pendingInvites.Select( i => i.SenderId )
                                                .Where( id => !this._friendsBook.IsPending( id ) ).ToArray();
                if ( missingUsers.Length != 0 )
                {
                    IApiUser[] users = await this._friendApi.GetUsers( missingUsers );
                    if ( users == null ) return false;
                    foreach ( var user in users )
                    {
                        GGUserModel friendRequest = GGUserModel.FromApiUser<GGUserModel>( user );
                        this._friendsBook.AddPending( friendRequest );
                    }
                }

                var baseRequestsToRemove = new List<GGFriendRequestModel>();
                foreach ( var item in category.pendingInvites )
                {
                    var user = this._friendsBook.GetPending( item.SenderId );
                    
                    // Requests whose sender still cannot be found are dropped here and deleted on
                    // the server below.
                    if ( user == null )
                    {
                        baseRequestsToRemove.Add(item);
                    }
                    else
                    {
                        item.From = user;
                        _notifications.Add( item );
                    }
                }

                if ( baseRequestsToRemove.Count > 0 )
                {
                    // The delete is started without being awaited, so its result does not affect
                    // what this method returns.
                    this._sessionApi.client.DeleteNotificationsAsync( this._sessionApi.session,
                                                                      baseRequestsToRemove.Select( r => r.RequestKey )
                                                                          .ToArray() );
                    Globals.RecordException( "Missing sender data in frined request",
                                             string.Format( "Sender ID's: {0} ",
                                                            JsonConvert.SerializeObject( baseRequestsToRemove.Select( r => r.SenderId ) ) ) +
                                             string.Format( "coming from notifications: {0}",
                                                            JsonConvert.SerializeObject( baseRequestsToRemove.Select( r => r.RequestKey ) ) ),
                                             null );
                }
            }

            // Marks the book fresh, so GetRequestsList does not fetch again until the polling
            // interval has passed.
            this._notifications.SetLastUpdated( GGDate.UtcNow() );
            return true;
        }

        /// <summary>
        /// Sorts notifications by code: -3 (request accepted) and -2 (request received) are
        /// standard Nakama friend codes, 10 carries a gift payload, and any other code is ignored.
        /// </summary>
        private NotificationCategory CategorizeNotifications( IApiNotification[] notifications )
        {
            // Each list is sized to the full notification count, which is enough for the case
            // where all notifications fall into one category.
            int c = notifications.Length;
            NotificationCategory category = new NotificationCategory
            {
                gifts          = new List<GGGiftRequestModel>(c)     , pendingInvites  = new List<GGFriendRequestModel>( c ),
                acceptedInvites = new List<AcceptedInvite>( c )
            };
            foreach ( var notification in notifications )
            {
                switch ( notification.Code )
                {
                    // Request accepted
                    case -3:
                        var accepted = new AcceptedInvite
                        {
                            notificationId = notification.Id, friendId = notification.SenderId
                        };
                        category.acceptedInvites.Add( accepted );
                        break;


                    // New incoming requests
                    case -2:
                        var request = new GGFriendRequestModel(notification.SenderId,
                        _myUser,
                        notification.Id,
                        string.Empty,
                        0);
                        category.pendingInvites.Add( request );
                        break;

                    // New gifts
                    case 10:
                        GGNakamaFriendApi.Payload.Gift giftModel =
                            GGJson.Deserialize<GGNakamaFriendApi.Payload.Gift>( notification.Content );

                        // A gift needs both a sender and a gift id; otherwise it is shown as an
                        // error and skipped.
                        if ( !string.IsNullOrEmpty( notification.SenderId ) &&
                             !string.IsNullOrEmpty( giftModel.gift_id ) )
                        {
                            GGGiftRequestModel gift = new GGGiftRequestModel( notification.SenderId, this._myUser,
                                                                              notification.Id   ,
                                                                              giftModel.gift_id );
                            category.gifts.Add( gift );
                        }
                        else
                        {
                            GuiManager.ErrorMessage( "Received gift [id=" + notification.Id +
                                                     "] with invalid data: " + notification.Content );
                        }

                        break;
                }
            }

            return category;
        }

        // ReSharper disable once ParameterHidesMember
        private static FriendsCategory CategorizeFriends( IApiFriend[] friends )
        {
            FriendsCategory category = new FriendsCategory
            {
                friends = new List<GGUserModel.Friend>(), pending = new List<GGUserModel>()
            };
            if ( friends == null ) return category;
            foreach ( var friend in friends )
            {
                GGUserModel.Friend friendModel = GGUserModel.FromApiUser<GGUserModel.Friend>( friend.User );
                if ( friendModel.Disabled )
                    continue;
                switch ( friend.State )
                {
                    case 0: // Friend
                    case 3: // Blocked
                        friendModel.IsBlocked = friend.State == 3;
                        category.friends.Add( friendModel );
                        break;
                    case 1: // Invite SENT
                    case 2: // Invite RECEIVED
                        category.pending.Add( friendModel );
                        break;
                }
            }

            return category;
        }

        /// <summary>
        /// Replaces the whole friend book with the server list; when the request returns null the
        /// current book is kept and false is returned.
        /// </summary>
        private async Task<bool> FetchFriends()
        {
            IApiFriend[] apiFriends = await this._friendApi.GetFriends();
            
            if ( apiFriends == null ) return false;

            FriendsCategory category = CategorizeFriends( apiFriends );
            this._friendsBook.Clear();
            this._friendsBook.Populate( category );
            return true;
        }
        /// <summary>
        /// Uses the book while it is populated and less than ten minutes old, otherwise fetches it;
        /// hidden flags are refreshed from PlayerPrefs on every call.
        /// </summary>
        public async void GetFriendLists(Action<List<GGUserModel.Friend>> i_successCallback, Action i_errorCallback)
        {
            if ( _friendsBook.IsPopulated() || await FetchFriends() )
            {
                List<string> hidden = ReadHiddenFriends();
                foreach ( var friend in _friendsBook.GetList() )
                    friend.IsHidden = hidden.Contains( friend.Id );
                i_successCallback?.Invoke( _friendsBook.GetList() );
            }
            else
            {
                i_errorCallback?.Invoke();
            }
        }

        /// <summary>
        /// Notifications are fetched only when the book is older than the polling interval;
        /// otherwise the held list is returned as is.
        /// </summary>
        public async void GetRequestsList( Action<List<GGBaseRequestModel>> i_successCallback, Action i_errorCallback )
        {
            if ( _notifications.IsStale() )
            {
                // Gifts are matched with friends, so the friend list comes first
                if ( !_friendsBook.IsPopulated() && !await FetchFriends() )
                {
                    i_errorCallback?.Invoke();
                    return;
                }
                // Up to 100 notifications per page, starting from the saved cursor; the cursor is
                // advanced only after the page has been parsed without error.
                var response = await _friendApi.GetNotifications( 100, _notificationCursor );
                if ( !response.success || !await ParseNotifications( response.notifications ) )
                {
                    i_errorCallback?.Invoke();
                    return;
                }
                _notificationCursor = response.cursor;
            }
            // At most 100 held requests are returned, in the order they were added.
            i_successCallback?.Invoke( _notifications.GetList( 100 ) );
        }

        /// <summary>
        /// A single key goes through the bulk path as a one-element list.
        /// </summary>
        public void RespondGiftRequest( string       i_giftKey,
                                        int    i_responseType, Action<List<string>> i_successCallback,
                                        Action i_errorCallback )
        {
            RespondGiftRequestBulk( new List<string> { i_giftKey }, i_responseType, i_successCallback, i_errorCallback );
        }

        public void RespondGiftRequestBulk( List<string> i_giftKeys,                          int i_responseType,
                                            Action<List<string>> i_successCallback,
                                            Action               i_errorCallback )
        {
            // Accepting is the only answer to a gift: the gift notifications are consumed
            _friendApi.ConsumeGifts( i_giftKeys, success =>
            {
                if ( !success )
                {
                    i_errorCallback?.Invoke();
                    return;
                }
                // Removed locally only after the server has consumed them; the callback gets a
                // copy of the keys rather than the caller's list.
                foreach ( var key in i_giftKeys )
                    _notifications.Remove( key );
                i_successCallback?.Invoke( new List<string>( i_giftKeys ) );
            } );
        }

        /// <summary>
        /// Accepting goes through AcceptInvitation; declining removes the friend link and then
        /// consumes the notification, and the local books change only when every server call
        /// succeeded.
        /// </summary>
        public async void RespondFriendRequest( GGFriendRequestModel i_friendRequest,
                                          int                  i_responseType, Action<string> i_successCallback,
                                          Action        i_errorCallback )
        {
            // 0 accepts the request, any other answer declines it
            string senderId = i_friendRequest.SenderId ?? i_friendRequest.From?.Id;
            // Because of short-circuit &&, the notification is consumed only if RemoveFriend
            // succeeded.
            bool done = i_responseType == 0
                ? await _friendApi.AcceptInvitation( senderId, i_friendRequest.RequestKey )
                : await _friendApi.RemoveFriend( senderId ) && await _friendApi.ConsumeNotifications( new[] { i_friendRequest.RequestKey } );
            if ( !done )
            {
                i_errorCallback?.Invoke();
                return;
            }
            if ( i_responseType == 0 )
                _friendsBook.AcceptPending( senderId );
            else
                _friendsBook.RemovePending( senderId );
            _notifications.Remove( i_friendRequest.RequestKey );
            i_successCallback?.Invoke( i_friendRequest.RequestKey );
        }

        /// <summary>
        /// Passing false for create means Facebook authentication fails instead of creating a new
        /// account when the token is not linked to one.
        /// </summary>
        public async void SetAsSecondaryDevice( string tag, Action<bool> callback )
        {
            try
            {
                // This device joins the account that the Facebook login is linked to (the cloud save's player)
                ISession linked = await _sessionApi.client.AuthenticateFacebookAsync( FacebookToken(), null, false );
                // This device's user id is linked to the Facebook-linked account, and then the
                // local state is reset and authentication runs again.
                await _sessionApi.client.LinkDeviceAsync( linked, GGServices.GetUserService().GetUserID() );
                Logout();
                callback?.Invoke( await Authenticate() );
            }
            catch ( Exception e )
            {
                Debug.LogWarning( "[Nakama] Setting as secondary device failed: " + e.Message );
                callback?.Invoke( false );
            }
        }

        public async void HijackFacebookLink( Action<bool> callback )
        {
            try
            {
                // The Facebook login leaves the account it is linked to (another device's) for this player's account
                ISession linked = null;
                try
                {
                    linked = await _sessionApi.client.AuthenticateFacebookAsync( FacebookToken(), null, false );
                }
                catch ( ApiResponseException e ) when ( e.StatusCode == 404 )
                {
                }
                // Unlinking from the other account must come before linking, so that the Facebook
                // login can be attached to the current session.
                if ( linked != null )
                    await _sessionApi.client.UnlinkFacebookAsync( linked, FacebookToken() );
                await _LinkFacebook();
                callback?.Invoke( true );
            }
            catch ( Exception e )
            {
                Debug.LogWarning( "[Nakama] Taking over the Facebook link failed: " + e.Message );
                callback?.Invoke( false );
            }
        }

        /// <summary>
        /// Both Facebook linking flows read the current token through the Facebook adapter.
        /// </summary>
        private static string FacebookToken()
        {
            return GGServices.GetFacebookAdapter().GetCurrentAccessToken();
        }
        /*****************************************************************
         *-------- CLASSES ----------------------------------------------
         *
         * ***************************************************************/

        private class FriendsBook
        {
            /// <summary>
            /// Set by Populate and cleared by Clear; AcceptPending adds friends without setting it.
            /// </summary>
            private bool    isPopulated;
            /// <summary>
            /// Time of the last Populate; after ten minutes the book reports itself stale and
            /// IsPopulated turns false, so a new fetch follows.
            /// </summary>
            private DateTime lastUpdate;

            private Dictionary<string, GGUserModel>              pending   = new Dictionary<string, GGUserModel>();
            private Dictionary<string, GGUserModel.Friend> friendMap = new Dictionary<string, GGUserModel.Friend>();
            /// <summary>
            /// Same friend objects as friendMap; both must change together, as RemoveFriend and
            /// AcceptPending do.
            /// </summary>
            private List<GGUserModel.Friend>               friends   = new List<GGUserModel.Friend>();

            /// <summary>
            /// Scans the list rather than the map, so its result matches the list that GetList
            /// hands out.
            /// </summary>
            public GGUserModel.Friend GetFriendById( string userId )
            {
                foreach ( var friend in friends )
                {
                    if ( friend.Id == userId )
                        return friend;
                }

                return null;
            }

            /// <summary>
            /// Blocked friends are skipped unless includeBlocked is true, and the first match by
            /// tag wins.
            /// </summary>
            public GGUserModel GetFriendByTag( string tag , bool includeBlocked)
            {
                foreach ( var friend in friends )
                {
                    if ( friend.Tag == tag)
                    {
                        if (includeBlocked || !friend.IsBlocked)
                        {
                            return friend;
                        }
                    }
                }

                return null;
            }

            public List<GGUserModel.Friend> GetList()
            {
                return friends ?? new List<GGUserModel.Friend>( 0 );
            }

            public GGUserModel GetPending( string userId )
            {
                pending.TryGetValue( userId, out GGUserModel friend );
                return friend;
            }

            public bool IsPending( string userId )
            {
                return pending.ContainsKey( userId );
            }

            public bool IsFriend( string userId )
            {
                return friendMap.ContainsKey( userId );
            }

            /// <summary>
            /// Throws on an id that is already pending, because Dictionary.Add does not replace
            /// existing entries.
            /// </summary>
            public void AddPending( GGUserModel friend )
            {
                pending.Add( friend.Id, friend );
            }

            public void RemovePending( string userId )
            {
                pending.Remove( userId );
            }

            public void RemoveFriend( string userId)
            {
                if ( IsFriend( userId ) )
                {
                    var friend = friendMap[userId];
                    friendMap.Remove( userId );
                    friends.Remove( friend );
                }
            }

            /// <summary>
            /// Ids that are not pending are ignored; otherwise the pending user is turned into a
            /// Friend and added to both the list and the map.
            /// </summary>
            public void AcceptPending( string userId )
            {
                if ( IsPending( userId ) )
                {
                    var user = pending[userId];
                    pending.Remove( userId );
                    var friend = new GGUserModel.Friend( user );
                    friends.Add( friend );
                    friendMap.Add( userId, friend );
                }
            }

            /// <summary>
            /// Uses the category's friend list itself; ToDictionary throws if the server list
            /// repeats a user id.
            /// </summary>
            public void Populate( FriendsCategory category )
            {
                friends   = category.friends;
                friendMap = category.friends.ToDictionary( f => f.Id, f => f );
                pending = category.pending.ToDictionary( f => f.Id, f => f );

                isPopulated = true;
                lastUpdate  = GGDate.UtcNow();
            }

            public bool IsPopulated()
            {
                return isPopulated && !IsStale();
            }

            public bool IsStale()
            {
                return (GGDate.UtcNow() - lastUpdate).TotalMinutes > 10;
            }

            /// <summary>
            /// Does not reset lastUpdate, but IsPopulated stays false until the next Populate.
            /// </summary>
            public void Clear()
            {
                pending?.Clear();
                friends?.Clear();
                friendMap?.Clear();
                isPopulated = false;
            }
        }

        /// <summary>
        /// Holds incoming gifts and friend requests keyed by RequestKey, with a list that keeps
        /// their arrival order for display.
        /// </summary>
        private class NotificationsBook
        {
            private readonly Dictionary<string, GGBaseRequestModel> _notificationMap =
                new Dictionary<string, GGBaseRequestModel>();

            private readonly List<GGBaseRequestModel> _notifications = new List<GGBaseRequestModel>();
            /// <summary>
            /// Starts at DateTime.MinValue, so the book is stale until the first successful
            /// ParseNotifications.
            /// </summary>
            private          DateTime              lastUpdated;

            public void Remove( string key )
            {
                if ( _notificationMap.ContainsKey( key ) )
                {
                    var value = _notificationMap[key];
                    _notificationMap.Remove( key );
                    _notifications.Remove( value );
                }
            }

            /// <summary>
            /// A request whose key is already held is ignored, so refetching the same page does not
            /// create duplicates.
            /// </summary>
            public void Add( GGBaseRequestModel request )
            {
                if ( !_notificationMap.ContainsKey( request.RequestKey ) )
                {
                    _notifications.Add( request );
                    _notificationMap.Add( request.RequestKey, request );
                }
            }

            public List<GGBaseRequestModel> GetList( int limit )
            {
                return _notifications.Take( limit ).ToList();
            }

            public int GetCount()
            {
                return _notifications.Count;
            }

            public void Clear()
            {
                _notifications.Clear();
                _notificationMap.Clear();
            }

            /// <summary>
            /// Compares the seconds since the last successful parse with the configured polling
            /// interval.
            /// </summary>
            public bool IsStale()
            {
                return (GGDate.UtcNow() - lastUpdated).TotalSeconds >
                       MergeDragonsAppConfig.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL;
            }

            public void SetLastUpdated( DateTime date )
            {
                lastUpdated = date;
            }
        }

        /// <summary>
        /// An accepted invite: the notification to consume and the user to move from pending to
        /// friends.
        /// </summary>
        private struct AcceptedInvite
        {
            public string notificationId;
            public string friendId;
        }

        /// <summary>
        /// Result of CategorizeFriends, passed whole to FriendsBook.Populate.
        /// </summary>
        private struct FriendsCategory
        {
            public List<GGUserModel.Friend> friends;
            public List<GGUserModel>  pending;
        }

        /// <summary>
        /// Notifications sorted by kind by CategorizeNotifications for ParseNotifications to
        /// process in turn.
        /// </summary>
        private struct NotificationCategory
        {
            public List<GGGiftRequestModel>     gifts;
            public List<GGFriendRequestModel>   pendingInvites;
            public List<AcceptedInvite> acceptedInvites;
        }
    }
}
