/*
 * Client-side wrapper over the Nakama client for the friends feature; every call uses the client
 * and session held by the shared GGNakamaSessionApi. Custom server calls go through RpcAsync by
 * name and return JSON that is read into Response, a status code plus a raw payload token that
 * each method converts to its own Payload type. Methods come in two forms: async void ones that
 * report through a callback, and Task ones that return false, null or a failure struct. Both forms
 * catch exceptions, except GetMetadata, which lets them reach the awaiting caller. Invitations and
 * gifts arrive as notifications and are consumed by deleting them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nakama;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Friends {
    public class GGNakamaFriendApi {
        private GGNakamaSessionApi _sessionApi;

        public GGNakamaFriendApi(GGNakamaSessionApi sessionApi) {
            _sessionApi = sessionApi;
        }

        /// <summary>
        /// There is no try/catch, so a failed RPC or a null payload throws to the awaiting caller.
        /// The status_code is not checked.
        /// </summary>
        public async Task<Payload.Metadata> GetMetadata()
        {
            var apiRpc = await _sessionApi.client.RpcAsync(_sessionApi.session, "get_metadata");
            var response = JsonConvert.DeserializeObject<Response>(apiRpc.Payload);
            return response.payload.ToObject<Payload.Metadata>();
        }

        /// <summary>
        /// The RPC reply is not read, so success only means that no exception was thrown. The body
        /// is built with Unity's JsonUtility, not Json.NET.
        /// </summary>
        public async void UpdateStats(Payload.Stats stats, Action<bool> callback) {
            try {
                var payload = JsonUtility.ToJson(stats);
                await _sessionApi.client.RpcAsync(_sessionApi.session, "update_user_stats", payload);
                callback?.Invoke(true);
            } catch (Exception e) {
                Debug.LogError("[Nakama] update stats failed: " + e);
                callback?.Invoke(false);
            }
        }

        public async void UpdateInfo(string displayName, string avatarUrl, Action<bool> callback) {
            int statusCode = -66; //Random code value, just to be used as a failed state code.
            try
            {
                var request = new Request.UpdateInfo { display_name = displayName, avatar_url = avatarUrl };
                var response = await _sessionApi.client.RpcAsync(_sessionApi.session, "update_account", JsonConvert.SerializeObject(request));
                statusCode = JsonConvert.DeserializeObject<Response>(response.Payload).status_code;
            }
            catch (Exception e)
            {
                Globals.RecordException(e);
                statusCode = -99; //Random code value, just to be used as a failed state code.
            }
            // Only a status of 0 counts as success. Both fallback codes above are non-zero, so an
            // exception or any server error reports false.
            callback?.Invoke(statusCode == 0);
        }

        public async void ClaimSocialReward(Action<bool> callback) {
            try {
                var apiRpc = await _sessionApi.client.RpcAsync(_sessionApi.session, "claim_social_reward");
                var response = JsonConvert.DeserializeObject<Response>(apiRpc.Payload);
                // Success requires status 0, and the payload is ignored.
                callback?.Invoke(response.status_code == 0);
            } catch (Exception e) {
                Debug.LogError($"[Nakama] claim social reward failed: {e}");
                callback?.Invoke(false);
            }
        }

        public async void SendSocialNetworkInvite(Action<bool, long> callback) {
            try {
                var apiRpc = await _sessionApi.client.RpcAsync(_sessionApi.session, "send_social_network_invite");
                var response = JsonConvert.DeserializeObject<Response>(apiRpc.Payload);
                // The timestamp is read even when the status is not 0. A null payload throws here
                // and is reported as (false, 0).
                var invite = response.payload.ToObject<Payload.Invite>();
                callback?.Invoke(response.status_code == 0, invite.timestamp);
            } catch (Exception) {
                callback?.Invoke(false, 0);
            }
        }

        public async Task<bool> AcceptInvitation(string username, string notificationId) {
            try {
                // The friend is added before the notification is deleted. If adding fails, the
                // notification stays for another try. If only the deletion fails, the method
                // returns false although the friend was already added.
                await _sessionApi.client.AddFriendsAsync(_sessionApi.session, new[] { username });
                await _sessionApi.client.DeleteNotificationsAsync(_sessionApi.session, new[] { notificationId });
                return true;
            } catch (Exception e) {
                Debug.LogError($"[Nakama] accept invitation failed: {e}");
                return false;
            }
        }

        public async Task<bool> DeclineInvitation(string tag, string notificationId, bool block) {
            try {
                if (block) {
                    // The tag goes in the usernames argument with ids null. Both blocking and
                    // declining end by deleting the notification.
                    await _sessionApi.client.BlockFriendsAsync(_sessionApi.session, null, new[] { tag });
                } else {
                    await _sessionApi.client.DeleteFriendsAsync(_sessionApi.session, null, new[] { tag });
                }
                await _sessionApi.client.DeleteNotificationsAsync(_sessionApi.session, new[] { notificationId });
                return true;
            } catch (Exception e) {
                Debug.LogError($"[Nakama] decline invitation failed: {e}");
                return false;
            }
        }

        public async Task<NotificationResponse> GetNotifications(int limit, string cursor) {
            try {
                // CacheableCursor is returned so a caller can pass it back as cursor to fetch the
                // following page.
                var notificationApiRes = await _sessionApi.client.ListNotificationsAsync(_sessionApi.session, limit, cursor);
                return new NotificationResponse {
                    success = true,
                    cursor = notificationApiRes.CacheableCursor, 
                    notifications = notificationApiRes.Notifications.ToArray()
                };
            } catch (Exception e) {
                Debug.LogError($"[Nakama] get notifications failed: {e}");
                // Callers must check success, because cursor and notifications are both null here.
                return new NotificationResponse {
                    success = false,
                    cursor = null,
                    notifications = null
                };
            }
        }

        public async Task<bool> ConsumeNotifications(IEnumerable<string> ids) {
            try {
                // One call deletes every id, and the single bool covers the whole batch.
                await _sessionApi.client.DeleteNotificationsAsync(_sessionApi.session, ids);
                return true;
            } catch (Exception e) {
                Debug.LogError($"[Nakama] consume notification failed: {e}");
                return false;
            }
        }

        public async void FindSuggestions(Action<bool, GGUserModel[]> callback) {
            try {
                var apiRpc = await _sessionApi.client.RpcAsync(_sessionApi.session, "find_random_suggestions");
                var response = JsonConvert.DeserializeObject<Response>(apiRpc.Payload);
                // A non-zero status and an exception both report (false, null).
                if (response.status_code != 0) {
                    Debug.LogError($"[Nakama] find suggestions returned code={response.status_code}");
                    callback?.Invoke(false, null);
                    return;
                }
                var users = response.payload as JObject;
                GGUserModel[] found = new GGUserModel[0];
                // A payload that is not a JSON object, or that has no users key, still reports
                // success with an empty array.
                if (users != null && users.TryGetValue("users", out var listJSon))
                {
                    found = listJSon.ToObject<Payload.User[]>().Select(u => GGUserModel.FromNakamaUser<GGUserModel>(u)).ToArray();
                }

                callback?.Invoke(true, found);
            } catch (Exception e) {
                Debug.LogError($"[Nakama] find suggestions failed: " + e);
                callback?.Invoke(false, null);
            }
        }

        public async Task<IApiUser[]> GetUsers(IEnumerable<string> ids) {
            try {
                var users = await _sessionApi.client.GetUsersAsync(_sessionApi.session, ids);
                // Returns null on failure, so callers must tell this apart from an empty array.
                return users.Users.ToArray();
            } catch (Exception e) {
                Debug.LogError($"[Nakama] get user failed: {e}");
                return null;
            }
        }

        public async void FindUser(string tag, Action<bool, GGUserModel> callback) {
            try {
                var request = new Dictionary<string, string> { { "tag", tag } };
                var apiRpc = await _sessionApi.client.RpcAsync(_sessionApi.session, "find_user_by_tag", JsonConvert.SerializeObject(request));
                var response = JsonConvert.DeserializeObject<Response>(apiRpc.Payload);
                if (response.status_code != 0) {
                    callback?.Invoke(false, null);
                    return;
                }
                // Only the first entry of the user array is used. A missing key or an empty array
                // throws here and is reported as (false, null).
                var user = response.payload["user"][0].ToObject<Payload.User>();
                callback?.Invoke(true, GGUserModel.FromNakamaUser<GGUserModel>(user));
            } catch (Exception e) {
                Debug.LogError($"[Nakama] find user failed: " + e);
                callback?.Invoke(false, null);
            }
        }

        public async Task<IApiFriend[]> GetFriends() {
            try {
                // A null state applies no state filter. Only the first page of at most 1000
                // friends is read, since no cursor is passed.
                var friends = await _sessionApi.client.ListFriendsAsync(_sessionApi.session, null, 1000);
                return friends.Friends.ToArray();
            } catch (Exception e) {
                Debug.LogError($"[Nakama] get friends failed: {e}");
                return null;
            }
        }

        public async void AddFriend(string userId, Action<bool> callback) {
            try {
                // The id goes in the ids argument, and the callback reports only whether the call
                // threw.
                await _sessionApi.client.AddFriendsAsync(_sessionApi.session, new[] { userId });
                callback?.Invoke(true);
            } catch (Exception e) {
                Debug.LogError($"[Nakama] add friend failed: {e}");
                callback?.Invoke(false);
            }
        }

        public async Task<bool> RemoveFriend(string userId) {
            try {
                await _sessionApi.client.DeleteFriendsAsync(_sessionApi.session, new[] { userId });
                return true;
            } catch (Exception e) {
                Debug.LogError($"[Nakama] remove friend failed: {e}");
                return false;
            }
        }

        public async void BlockUser(string userId, Action<bool> callback) {
            try {
                // Ids go in the ids argument here, whereas DeclineInvitation blocks by username.
                await _sessionApi.client.BlockFriendsAsync(_sessionApi.session, new[] { userId });
                callback?.Invoke(true);
            } catch (Exception e) {
                Debug.LogError($"[Nakama] block user failed: {e}");
                callback?.Invoke(false);
            }
        }

        public async void UnblockUser(string userId, Action<bool> callback) {
            try {
                // Unblocking uses the same delete call as RemoveFriend, so the whole relationship
                // is removed.
                await _sessionApi.client.DeleteFriendsAsync(_sessionApi.session, new[] { userId });
                callback?.Invoke(true);
            } catch (Exception e) {
                Debug.LogError($"[Nakama] unblock user failed: {e}");
                callback?.Invoke(false);
            }
        }

        public async void SendGift(string toUserId, string giftId, Action<Response> callback) {
            try {
                var request = new Dictionary<string, string> { { "user_id", toUserId }, { "gift_id", giftId } };
                var apiRpc = await _sessionApi.client.RpcAsync(_sessionApi.session, "send_gift",
                    JsonConvert.SerializeObject(request));
                var response = JsonConvert.DeserializeObject<Response>(apiRpc.Payload);
                // The whole Response is passed on, so the caller inspects status_code and payload
                // itself.
                callback?.Invoke(response);
            } catch (Exception e) {
                Debug.LogError($"[Nakama] send gift failed: {e}");
                // Failure is signalled by status_code -1 with a null payload.
                callback?.Invoke(new Response { status_code = -1 });
            }
        }

        public async void ConsumeGifts(List<string> giftUids, Action<bool> callback) {
            try {
                // Gift uids are notification ids, so consuming gifts deletes those notifications.
                await _sessionApi.client.DeleteNotificationsAsync(_sessionApi.session, giftUids.ToArray());
                callback?.Invoke(true);
            } catch (Exception e) {
                Debug.LogError($"[Nakama] consume gifts failed: {e}");
                callback?.Invoke(false);
            }
        }

        public async Task<VisitResponse> VisitFriend(string userId) {
            try {
                var request = new Dictionary<string, string> { { "userId", userId } };
                var apiRpc = await _sessionApi.client.RpcAsync(_sessionApi.session, "friend_visit", JsonConvert.SerializeObject(request));
                var response = JsonConvert.DeserializeObject<Response>(apiRpc.Payload);
                // Here success requires status_code 1, not 0 as in the other RPC methods.
                if (response.status_code != 1) {
                    return new VisitResponse {
                        success = false
                    };
                }
                // The payload's Level_Home and _ownedMonsters fields map to camp and dragons
                // through VisitData's JsonProperty names. These are the same file ids that
                // GGNakamaCloudSave uploads.
                return new VisitResponse {
                    success = true,
                    data = response.payload.ToObject<VisitData>()
                };
            } catch (Exception e) {
                Debug.LogError($"[Nakama] consume gifts failed: {e}");
                return new VisitResponse {
                    success = false
                };
            }
        }

        /// <summary>
        /// Calls to this method are compiled away unless the ADHOC symbol is defined.
        /// </summary>
        [System.Diagnostics.Conditional("ADHOC")]
        private void Log(string message)
        {
            Debug.Log("[Nakama] " + message);
        }

        #region type_definitions

        public struct NotificationResponse {
            public bool success;
            public string cursor;
            public IApiNotification[] notifications;
        }

        public struct Response {
            /// <summary>
            /// Json.NET leaves a missing status_code at 0, which the methods that check for 0 treat
            /// as success.
            /// </summary>
            public int status_code;
            /// <summary>
            /// The payload is kept as a raw token so each caller can convert it to its own type.
            /// </summary>
            public JToken payload;
        }

        public sealed class Payload {
            public struct Gift {
                public string gift_id;
            }
            public struct Invite {
                public long timestamp;
            }
            public struct Metadata {
                /// <summary>
                /// Inside Metadata the name Invite resolves to the nested struct below, not
                /// Payload.Invite. So this field carries counters and a reset time rather than a
                /// timestamp.
                /// </summary>
                public Invite invite;
                public Gifts gifts;

                public struct Invite {
                    public int rewards_claimed;
                    public int invites_sent;
                    public long reset_timestamp;
                }

                public struct Gifts {
                    public string[] recipients;
                    public long reset_timestamp;
                }
            }

            public struct Stats {
                public int score;
                public int stars;
                public int dragons_discovered;
                public int dragon_power;
                public string best_level;
            }

            public struct UpdateInfoResponse {
                public string tag;
            }

            public struct User {
                public string id;
                public string display_name;
                public string avatar_url;
                public UserMetadata metadata;
            }

            public struct UserMetadata {
                public string tag;
                public string best_level;
                public string servogram_id;
                public int dragon_power;
                public int dragons_discovered;
                public int score;
                public int stars;
                public bool disabled;
            }
        }

        public sealed class Request {
            public struct CreateProfile {
                public string display_name;
                public string avatar_url;
            }

            public struct UpdateInfo {
                public string display_name;
                public string avatar_url;
            }
        }
        /// <summary>
        /// Json.NET fills these fields from the payload keys named in JsonProperty; the C# field
        /// names do not appear in the JSON.
        /// </summary>
        public struct VisitData {
            [JsonProperty("Level_Home")]
            public string camp;
            [JsonProperty("_ownedMonsters")]
            public string dragons;
        }

        public struct VisitResponse {
            public bool success;
            public VisitData data;
        }
        #endregion
    }
}
