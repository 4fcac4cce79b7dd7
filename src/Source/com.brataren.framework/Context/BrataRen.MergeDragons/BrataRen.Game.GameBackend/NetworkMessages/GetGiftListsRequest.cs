/*
 * Request message for gift lists. Two serialized flags choose whether received gifts, sent gifts
 * or both are fetched. The success callback is kept out of the JSON body and is typed for
 * GetGiftListsResponse.
 */
using System;
using Newtonsoft.Json;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.MergeDragons
{

  public class GetGiftListsRequest : BaseMDGBSRequest
  {
    private GetGiftListsRequest(): base(null) {}

    [JsonProperty(PropertyName = "fetchReceivedGiftsListFlag")]
    public bool FetchReceivedGiftsListFlag ;

    [JsonProperty(PropertyName = "fetchSentGiftsListFlag")]
    public bool FetchSentGiftsListFlag ;

    [JsonIgnore]
    public System.Action<GetGiftListsResponse> SuccessCallback;

    public GetGiftListsRequest(  
      bool i_fetchReceivedGiftsListFlag
      , bool i_fetchSentGiftsListFlag
      , System.Action<GetGiftListsResponse> i_successCallback
      , System.Action<GameBackendServiceException> i_errorCallback  
    ) : base(i_errorCallback)
    {
      FetchReceivedGiftsListFlag = i_fetchReceivedGiftsListFlag;
      FetchSentGiftsListFlag = i_fetchSentGiftsListFlag;
      SuccessCallback = i_successCallback; 
    }

    /// <summary>
    /// Only the base checks and a non-null success callback are required, so both flags false still
    /// passes.
    /// </summary>
    public override bool Validate()
    {
      return base.Validate() && SuccessCallback != null;
    }
  }
}
