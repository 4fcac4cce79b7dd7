/*
 * Describes a gift sent through the game backend. The request serializes the recipient's client ID
 * and the gift ID, keeps its success callback out of the JSON, and validates only when both
 * strings and the callback are set. The response returns a key for the gift request.
 */
using System;
using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
    public class SendGiftRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName="ggClientIDToSendGift")]
        public string GGClientIDToSendGift;

        [JsonProperty(PropertyName="giftID")]
        public string GiftID;
        
        [JsonIgnore]
        public Action<SendGiftResponse> SuccessCallback;

        private SendGiftRequest() : base(null) {}
        
        public SendGiftRequest(string i_ggClientIDToSendGift, string i_giftID, Action<SendGiftResponse> i_successCallback, Action<GameBackendServiceException> i_errorCallback) 
            : base(i_errorCallback)
        {
            GGClientIDToSendGift = i_ggClientIDToSendGift;
            GiftID = i_giftID;
            SuccessCallback = i_successCallback;
        }
        
        /// <summary>
        /// Base checks come first, then each string must be non-empty.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate() &&
                   !string.IsNullOrEmpty(GGClientIDToSendGift) &&
                   !string.IsNullOrEmpty(GiftID) &&
                   SuccessCallback != null;
        }
    }

    public class SendGiftResponse : BaseMDGBSResponse
    {
        [JsonProperty(PropertyName = "giftRequestKey")] public string GiftRequestKey;   
    }
}
