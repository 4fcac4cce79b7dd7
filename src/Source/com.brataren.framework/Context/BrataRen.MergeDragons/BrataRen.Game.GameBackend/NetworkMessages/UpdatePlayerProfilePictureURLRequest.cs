using System;
using Newtonsoft.Json;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.MergeDragons
{
  public class UpdatePlayerProfilePictureURLRequest : BaseMDGBSRequest
  {
    [JsonProperty(PropertyName = "profilePictureURL")]
    public string ProfilePictureURL;

    [JsonIgnore]
    public Action<UpdatePlayerProfilePictureURLResponse> SuccessCallback;

    private UpdatePlayerProfilePictureURLRequest() : base(null) {}

    public UpdatePlayerProfilePictureURLRequest(string i_profilePictureURL, Action<UpdatePlayerProfilePictureURLResponse> i_successCallback, Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
    {
      ProfilePictureURL = i_profilePictureURL;
      SuccessCallback = i_successCallback;
    }

    public override bool Validate()
    {
      return base.Validate() && !string.IsNullOrEmpty(ProfilePictureURL) && SuccessCallback != null;
    }
  }
}
