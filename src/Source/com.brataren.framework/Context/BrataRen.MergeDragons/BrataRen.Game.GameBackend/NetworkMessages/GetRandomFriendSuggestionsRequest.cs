/*
 * Request message asking for a number of random friend suggestions, sent as "count". The success
 * callback is typed for GetRandomFriendSuggestionsResponse.
 */
using System;
using Newtonsoft.Json;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.MergeDragons
{

  public class GetRandomFriendSuggestionsRequest : BaseMDGBSRequest
  {
    private GetRandomFriendSuggestionsRequest(): base(null) {}

    [JsonProperty(PropertyName = "count")]
    public int Count;

    [JsonIgnore]
    public System.Action<GetRandomFriendSuggestionsResponse> SuccessCallback;

    public GetRandomFriendSuggestionsRequest(  
      int i_count
      , System.Action<GetRandomFriendSuggestionsResponse> i_successCallback
      , System.Action<GameBackendServiceException> i_errorCallback  
    ) : base(i_errorCallback)
    {
			Count = i_count;
      SuccessCallback = i_successCallback; 
    }

    public override bool Validate()
    {
      // The count must be at least 1, so 0 or a negative value fails validation, as does a missing
      // success callback.
      return base.Validate() && Count > 0 && SuccessCallback != null;
    }
  }
}
