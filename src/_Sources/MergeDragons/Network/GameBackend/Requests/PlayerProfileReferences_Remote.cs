/*
 * Builds the JSON payloads for backend calls that remove a friend, answer a friend request, and
 * answer gift requests one at a time or in bulk, plus the response types the replies are read
 * into. Each request serializes its data fields under the JsonProperty names. Its success callback
 * is marked JsonIgnore so the delegate stays out of the JSON. The error callback goes to the base
 * constructor. Validate chains the base check with per-request field rules, so a request with
 * missing keys or a negative response type reports false.
 */
namespace BrataRen.MergeDragons {
    public class RemoveFriendRequest : BaseMDGBSRequest {
        #region Request

        [Newtonsoft.Json.JsonProperty(PropertyName = "ggClientIDToRemove")]
        public string GGClientIDToRemove;

        /// <summary>
        /// Receives the parsed reply. JsonIgnore keeps the delegate out of the payload sent to the
        /// backend.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public System.Action<RemoveFriendResponse> SuccessCallback;

        #endregion

        /// <summary>
        /// Private and passes a null error callback, so code outside the class must use the public
        /// constructor that supplies callbacks.
        /// </summary>
        private RemoveFriendRequest() : base(null) {

        }

        public RemoveFriendRequest(string i_ggClientIDToRemove, System.Action<RemoveFriendResponse> i_successCallback, System.Action<global::BrataRen.Framework.Services.GameBackend.GameBackendServiceException> i_errorCallback) : base(i_errorCallback) {
            GGClientIDToRemove = i_ggClientIDToRemove;
            SuccessCallback = i_successCallback;
        }

        public override bool Validate() {
            // Removal needs a non-empty ID and a success callback. A null or "" ID, or a null
            // callback, makes the request invalid.
            return base.Validate() && !string.IsNullOrEmpty(GGClientIDToRemove) && SuccessCallback != null;
        }
    }

    /// <summary>
    /// Declares no fields of its own, so only what the base response reads is available to the
    /// success callback.
    /// </summary>
    public class RemoveFriendResponse : BaseMDGBSResponse {
        #region Response
        #endregion
    }

    public class RespondFriendRequestRequest : BaseMDGBSRequest {
        #region Request

        [Newtonsoft.Json.JsonProperty(PropertyName = "requestKey")]
        public string RequestKey;

        [Newtonsoft.Json.JsonProperty(PropertyName = "responseType")]
        public int ResponseType;

        [Newtonsoft.Json.JsonIgnore]
        public System.Action<RespondFriendRequestResponse> SuccessCallback;

        #endregion

        private RespondFriendRequestRequest() : base(null) {

        }

        public RespondFriendRequestRequest(string i_requestKey, int i_responseType, System.Action<RespondFriendRequestResponse> i_successCallback, System.Action<global::BrataRen.Framework.Services.GameBackend.GameBackendServiceException> i_errorCallback) : base(i_errorCallback) {
            RequestKey = i_requestKey;
            ResponseType = i_responseType;
            SuccessCallback = i_successCallback;
        }

        public override bool Validate() {
            // Unlike removal, a null SuccessCallback still passes here. ResponseType must be zero
            // or more: -1 fails, 0 passes.
            return base.Validate() && !string.IsNullOrEmpty(RequestKey) && ResponseType >= 0;
        }
    }

    public class RespondFriendRequestResponse : BaseMDGBSResponse {
        #region Response

        /// <summary>
        /// Uses the same JSON name as the request's key, so a reply can be matched to the request
        /// that produced it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "requestKey")]
        public string RequestKey;

        #endregion
    }

    public class RespondGiftRequestRequest : BaseMDGBSRequest {
        #region Request

        [Newtonsoft.Json.JsonProperty(PropertyName = "giftKey")]
        public string GiftKey;

        [Newtonsoft.Json.JsonProperty(PropertyName = "responseType")]
        public int ResponseType;

        [Newtonsoft.Json.JsonIgnore]
        public System.Action<RespondGiftRequestResponse> SuccessCallback;

        #endregion
        
        private RespondGiftRequestRequest() : base(null) {

        }

        public RespondGiftRequestRequest(string i_giftKey, int i_responseType, System.Action<RespondGiftRequestResponse> i_successCallback, System.Action<global::BrataRen.Framework.Services.GameBackend.GameBackendServiceException> i_errorCallback) : base(i_errorCallback) {
            GiftKey = i_giftKey;
            ResponseType = i_responseType;
            SuccessCallback = i_successCallback;
        }

        public override bool Validate() {
            // Same rule as for friend requests, applied to the gift key.
            return base.Validate() && !string.IsNullOrEmpty(GiftKey) && ResponseType >= 0;
        }
    }

    public class RespondGiftRequestResponse : BaseMDGBSResponse {
        #region Response

        [Newtonsoft.Json.JsonProperty(PropertyName = "giftKey")]
        public string GiftKey;

        [Newtonsoft.Json.JsonProperty(PropertyName = "responseType")]
        public int ResponseType;

        #endregion
    }

    public class RespondGiftRequestBulkRequest : BaseMDGBSRequest {
        #region Request

        [Newtonsoft.Json.JsonProperty(PropertyName = "giftKeys")]
        public System.Collections.Generic.List<string> GiftKeys;

        [Newtonsoft.Json.JsonProperty(PropertyName = "responseType")]
        public int ResponseType;

        [Newtonsoft.Json.JsonIgnore]
        public System.Action<RespondGiftRequestBulkResponse> SuccessCallback;

        #endregion
        
        /// <summary>
        /// Has no private constructor, unlike the other requests in this file.
        /// </summary>
        public RespondGiftRequestBulkRequest(System.Collections.Generic.List<string> i_giftKeys, int i_responseType, System.Action<RespondGiftRequestBulkResponse> i_successCallback, System.Action<global::BrataRen.Framework.Services.GameBackend.GameBackendServiceException> i_errorCallback) : base(i_errorCallback) {
            // Stores the caller's list reference, not a copy. Changes the caller makes before
            // serialization appear in the sent JSON.
            GiftKeys = i_giftKeys;
            ResponseType = i_responseType;
            SuccessCallback = i_successCallback;
        }

        public override bool Validate() {
            // GiftKeys is not checked. A null or empty list still validates when ResponseType is
            // zero or more and the base check passes.
            return base.Validate() && ResponseType >= 0;
        }
    }

    public class RespondGiftRequestBulkResponse : BaseMDGBSResponse {
        #region Response

        /// <summary>
        /// Uses the same JSON names as the bulk request, so the reply lists keys under "giftKeys".
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "giftKeys")]
        public System.Collections.Generic.List<string> GiftKeys;

        [Newtonsoft.Json.JsonProperty(PropertyName = "responseType")]
        public int ResponseType;

        #endregion
    }
}
