using System;
using Newtonsoft.Json;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.MergeDragons
{
  public class EnableSocialModuleForPlayerRequest : BaseMDGBSRequest
  {

    [JsonIgnore]
    public Action<EnableSocialModuleForPlayerResponse> SuccessCallback;

    private EnableSocialModuleForPlayerRequest() : base(null) {}

    public EnableSocialModuleForPlayerRequest(Action<EnableSocialModuleForPlayerResponse> i_successCallback, Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
    {
      SuccessCallback = i_successCallback;
    }

    public override bool Validate()
    {
      return base.Validate() && SuccessCallback != null;
    }
  }
}
