using System;
using Newtonsoft.Json;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.MergeDragons
{
  public class UpdatePlayerProfileCampNameRequest : BaseMDGBSRequest
  {
    [JsonProperty(PropertyName = "campName")]
    public string CampName;

    [JsonIgnore]
    public Action<UpdatePlayerProfileCampNameResponse> SuccessCallback;

    private UpdatePlayerProfileCampNameRequest() : base(null) {}

    public UpdatePlayerProfileCampNameRequest(string i_campName, Action<UpdatePlayerProfileCampNameResponse> i_successCallback, Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
    {
      CampName = i_campName;
      SuccessCallback = i_successCallback;
    }

    public override bool Validate()
    {
      return base.Validate() && !string.IsNullOrEmpty(CampName) && SuccessCallback != null;
    }
  }
}
