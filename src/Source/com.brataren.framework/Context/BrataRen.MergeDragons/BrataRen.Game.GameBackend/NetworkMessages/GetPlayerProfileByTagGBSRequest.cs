/*
 * Request message that looks up a player profile by tag. The tag is serialized and the success
 * callback, typed for GetPlayerProfileByTagGBSResponse, is JSON-ignored.
 */
using System;
using Newtonsoft.Json;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.MergeDragons
{

  public class GetPlayerProfileByTagGBSRequest : BaseMDGBSRequest
  {
    private GetPlayerProfileByTagGBSRequest(): base(null) {}

    [JsonProperty(PropertyName = "playerTag")]
    public string PlayerTag ;

    [JsonIgnore]
    public System.Action<GetPlayerProfileByTagGBSResponse> SuccessCallback;

    public GetPlayerProfileByTagGBSRequest( 
      string i_playerTag
      , System.Action<GetPlayerProfileByTagGBSResponse> i_successCallback
      , System.Action<GameBackendServiceException> i_errorCallback  
      ) : base(i_errorCallback)
    {
      PlayerTag = i_playerTag;
      SuccessCallback = i_successCallback; 
    }

    /// <summary>
    /// A null or empty tag, or a missing success callback, makes the request invalid.
    /// </summary>
    public override bool Validate()
    {
      return base.Validate() && !String.IsNullOrEmpty(PlayerTag) && SuccessCallback != null;
    }
  }
}
