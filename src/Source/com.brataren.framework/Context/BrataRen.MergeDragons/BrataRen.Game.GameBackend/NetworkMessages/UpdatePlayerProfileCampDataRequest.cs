using System;
using Newtonsoft.Json;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.MergeDragons
{
  public class UpdatePlayerProfileCampDataRequest : BaseMDGBSRequest
  {
    [JsonProperty(PropertyName = "campName")]
    public string CampName;

    [JsonProperty(PropertyName = "profilePictureURL")]
    public string ProfilePictureURL;

    [JsonIgnore]
    public Action<UpdatePlayerProfileCampDataResponse> SuccessCallback;

    private UpdatePlayerProfileCampDataRequest() : base(null) {}

    public UpdatePlayerProfileCampDataRequest(string i_campName, string i_profilePictureURL, Action<UpdatePlayerProfileCampDataResponse> i_successCallback, Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
    {
      CampName = i_campName;
      ProfilePictureURL = i_profilePictureURL;
      SuccessCallback = i_successCallback;
    }

    public override bool Validate()
    {
      return base.Validate() && !string.IsNullOrEmpty(CampName) && SuccessCallback != null;
    }
  }
}
