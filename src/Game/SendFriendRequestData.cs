/*
 * Describes a friend request sent through the game backend. The request serializes the target
 * client ID and a source string as JSON, keeps its success callback out of the payload, and passes
 * validation only when both strings and the callback are set. The response carries one record of
 * the request the backend created.
 */
using System;
using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
    public class SendFriendRequestRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName="ggClientIDToAddAsFriend")]
        public string GGClientIDToAddAsFriend;

        [JsonProperty(PropertyName="friendSource")]
        public string FriendSource;
        
        [JsonIgnore]
        public Action<SendFriendRequestResponse> SuccessCallback;

        /// <summary>
        /// Private and passes a null error callback, so other code has to use the constructor below
        /// that supplies the callbacks.
        /// </summary>
        private SendFriendRequestRequest() : base(null) {}
        
        public SendFriendRequestRequest(string i_ggClientIDToAddAsFriend, string i_friendSource, Action<SendFriendRequestResponse> i_successCallback, Action<GameBackendServiceException> i_errorCallback) 
            : base(i_errorCallback)
        {
            GGClientIDToAddAsFriend = i_ggClientIDToAddAsFriend;
            FriendSource = i_friendSource;
            SuccessCallback = i_successCallback;
        }
        
        /// <summary>
        /// The base checks run first and &amp;&amp; stops at the first failed check, so an empty
        /// FriendSource alone makes the request invalid.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate() &&
                   !string.IsNullOrEmpty(GGClientIDToAddAsFriend) &&
                   !string.IsNullOrEmpty(FriendSource) &&
                   SuccessCallback != null;
        }
    }

    public class SendFriendRequestResponse : BaseMDGBSResponse
    {
        [JsonProperty(PropertyName = "friendRequestData")] public SendFriendRequestRO SendFriendRequest;   
    }

    public class SendFriendRequestRO
    {
        [JsonProperty(PropertyName="playerID_1")]
        public string PlayerID1;
        
        [JsonProperty(PropertyName="playerID_2")]
        public string PlayerID2;
        
        [JsonProperty(PropertyName="status")]
        public int Status;

        [JsonProperty(PropertyName="source")]
        public string Source;

        [JsonProperty(PropertyName = "requestKey")]
        public string RequestKey;
        
        /// <summary>
        /// Copies each argument into the field of the same meaning without checking it.
        /// </summary>
        public SendFriendRequestRO(string i_playerID1, string i_playerID2, int i_status, string i_source, string i_requestKey)
        {
            PlayerID1 = i_playerID1;
            PlayerID2 = i_playerID2;
            Status = i_status;
            Source = i_source;
            RequestKey = i_requestKey;
        }
    }
}
