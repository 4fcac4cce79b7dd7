using System;
using Newtonsoft.Json;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.MergeDragons
{
  public class UnblockPlayerRequest : BaseMDGBSRequest
  {
    [JsonProperty(PropertyName = "ggClientIDToUnblock")]
    public string GGClientIDToUnblock;

    [JsonIgnore]
    public Action<UnblockPlayerResponse> SuccessCallback;

    private UnblockPlayerRequest() : base(null) {}

    public UnblockPlayerRequest(string i_ggClientIDToUnblock, Action<UnblockPlayerResponse> i_successCallback, Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
    {
      GGClientIDToUnblock = i_ggClientIDToUnblock;
      SuccessCallback = i_successCallback;
    }

    public override bool Validate()
    {
      return base.Validate() && !string.IsNullOrEmpty(GGClientIDToUnblock) && SuccessCallback != null;
    }
  }
}
