/*
 * Request message for several player profiles at once, sending a list of client IDs. The success
 * callback is typed for GetPlayerProfileByIDListGBSResponse and kept out of the JSON body.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.MergeDragons
{

  public class GetPlayerProfileByIDListGBSRequest : BaseMDGBSRequest
  {
    private GetPlayerProfileByIDListGBSRequest(): base(null) {}

    [JsonProperty(PropertyName = "ggClientIDsToGet")]
    public List<string> GGClientIDsToGet ;

    [JsonIgnore]
    public System.Action<GetPlayerProfileByIDListGBSResponse> SuccessCallback;

    public GetPlayerProfileByIDListGBSRequest(  
      List<string> i_ggClientIDsToGet
      , System.Action<GetPlayerProfileByIDListGBSResponse> i_successCallback
      , System.Action<GameBackendServiceException> i_errorCallback  
      ) : base(i_errorCallback)
    {
      GGClientIDsToGet = i_ggClientIDsToGet;
      SuccessCallback = i_successCallback; 
    }

    /// <summary>
    /// Only a null list is rejected; an empty list, or one containing empty IDs, passes this check.
    /// </summary>
    public override bool Validate()
    {
      return base.Validate() && GGClientIDsToGet != null && SuccessCallback != null;
    }
  }
}
