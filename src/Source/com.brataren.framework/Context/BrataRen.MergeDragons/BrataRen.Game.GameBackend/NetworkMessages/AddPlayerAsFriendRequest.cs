using System;
using Newtonsoft.Json;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.MergeDragons
{
  public class AddPlayerAsFriendRequest : BaseMDGBSRequest
  {
    [JsonProperty(PropertyName = "ggClientIDToAddAsFriend")]
    public string GGClientIDToAddAsFriend;

    [JsonProperty(PropertyName = "friendSource")]
    public string FriendSource;

    [JsonIgnore]
    public Action<AddPlayerAsFriendResponse> SuccessCallback;

    private AddPlayerAsFriendRequest() : base(null) {}

    public AddPlayerAsFriendRequest(string i_ggClientIDToAddAsFriend, string i_friendSource, Action<AddPlayerAsFriendResponse> i_successCallback, Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
    {
      GGClientIDToAddAsFriend = i_ggClientIDToAddAsFriend;
      FriendSource = i_friendSource;
      SuccessCallback = i_successCallback;
    }

    public override bool Validate()
    {
      return base.Validate() && !string.IsNullOrEmpty(GGClientIDToAddAsFriend) && SuccessCallback != null;
    }
  }
}
