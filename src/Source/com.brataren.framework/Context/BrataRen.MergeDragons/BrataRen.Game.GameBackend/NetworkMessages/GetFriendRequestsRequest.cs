/*
 * Request message for friend requests. It carries no serialized fields of its own, only a
 * JSON-ignored success callback typed for GetFriendRequestsResponse and the error callback passed
 * to the base.
 */
using System;
using Newtonsoft.Json;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.MergeDragons
{

  public class GetFriendRequestsRequest : BaseMDGBSRequest
  {
    private GetFriendRequestsRequest(): base(null) {}

    [JsonIgnore]
    public System.Action<GetFriendRequestsResponse> SuccessCallback;

    public GetFriendRequestsRequest( 
      System.Action<GetFriendRequestsResponse> i_successCallback
      , System.Action<GameBackendServiceException> i_errorCallback  
    ) : base(i_errorCallback)
    {
      SuccessCallback = i_successCallback; 
    }

    /// <summary>
    /// Valid only when the base checks pass and the success callback is not null.
    /// </summary>
    public override bool Validate()
    {
      return base.Validate() && SuccessCallback != null;
    }
  }
}
