using System;
using Newtonsoft.Json;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.MergeDragons
{
  public class UpdatePlayerMetaProfileRequest : BaseMDGBSRequest
  {
    [JsonProperty(PropertyName = "metaProfile")]
    public PlayerMetaProfileRO MetaProfile;

    [JsonIgnore]
    public Action<UpdatePlayerMetaProfileResponse> SuccessCallback;

    private UpdatePlayerMetaProfileRequest() : base(null) {}

    public UpdatePlayerMetaProfileRequest(PlayerMetaProfileRO i_metaProfile, Action<UpdatePlayerMetaProfileResponse> i_successCallback, Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
    {
      MetaProfile = i_metaProfile;
      SuccessCallback = i_successCallback;
    }

    public override bool Validate()
    {
      return base.Validate() && MetaProfile != null && SuccessCallback != null;
    }
  }
}
