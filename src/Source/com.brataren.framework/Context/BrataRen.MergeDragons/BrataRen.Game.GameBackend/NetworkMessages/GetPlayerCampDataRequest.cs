/*
 * Request message for another player's camp data, identified by the serialized client ID field.
 * The JSON-ignored success callback is typed for GetPlayerCampDataResponse.
 */
using System;
using Newtonsoft.Json;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.MergeDragons
{
	public class GetPlayerCampDataRequest : BaseMDGBSRequest
  {
    private GetPlayerCampDataRequest(): base(null) {}

    [JsonProperty(PropertyName = "ggClientIDToGet")]
    public string GGClientIDToGet;

		[JsonIgnore]
    public System.Action<GetPlayerCampDataResponse> SuccessCallback;

    public GetPlayerCampDataRequest(  
			string i_ggClientIDToGet
      , System.Action<GetPlayerCampDataResponse> i_successCallback
      , System.Action<GameBackendServiceException> i_errorCallback  
    ) : base(i_errorCallback)
    {
			GGClientIDToGet = i_ggClientIDToGet;
      SuccessCallback = i_successCallback; 
    }

    /// <summary>
    /// A null or empty client ID, or a missing success callback, makes the request invalid.
    /// </summary>
    public override bool Validate()
    {
      return base.Validate() && !String.IsNullOrEmpty(GGClientIDToGet) && SuccessCallback != null;
    }
  }
}
