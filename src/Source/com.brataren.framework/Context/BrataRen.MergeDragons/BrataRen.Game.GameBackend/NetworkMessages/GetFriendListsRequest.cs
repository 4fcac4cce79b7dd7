/*
 * Request message asking the game backend for friend lists. Three serialized flags choose which
 * lists to fetch: active, hidden and blocked. The success callback, typed for
 * GetFriendListsResponse, is excluded from the JSON body by JsonIgnore.
 */
using System;
using Newtonsoft.Json;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.MergeDragons
{

  public class GetFriendListsRequest : BaseMDGBSRequest
  {
    /// <summary>
    /// The private parameterless constructor passes a null error callback to the base.
    /// </summary>
    private GetFriendListsRequest(): base(null) {}

    [JsonProperty(PropertyName = "fetchActiveFriendsListFlag")]
    public bool FetchActiveFriendsListFlag ;

    [JsonProperty(PropertyName = "fetchHiddenFriendsListFlag")]
    public bool FetchHiddenFriendsListFlag ;

     [JsonProperty(PropertyName = "fetchBlockedPlayerListFlag")]
    public bool FetchBlockedPlayerListFlag ;

    [JsonIgnore]
    public System.Action<GetFriendListsResponse> SuccessCallback;

    public GetFriendListsRequest(  
      bool i_fetchActiveFriendsListFlag
      , bool i_fetchHiddenFriendsListFlag
      , bool i_fetchBlockedPlayerListFlag 
      , System.Action<GetFriendListsResponse> i_successCallback
      , System.Action<GameBackendServiceException> i_errorCallback  
    ) : base(i_errorCallback)
    {
      FetchActiveFriendsListFlag = i_fetchActiveFriendsListFlag;
      FetchHiddenFriendsListFlag = i_fetchHiddenFriendsListFlag;
      FetchBlockedPlayerListFlag = i_fetchBlockedPlayerListFlag;
      SuccessCallback = i_successCallback; 
    }

    /// <summary>
    /// The request is valid only if the base checks pass and a success callback is set. All three
    /// flags false still counts as valid.
    /// </summary>
    public override bool Validate()
    {
      return base.Validate() && SuccessCallback != null;
    }
  }
}
