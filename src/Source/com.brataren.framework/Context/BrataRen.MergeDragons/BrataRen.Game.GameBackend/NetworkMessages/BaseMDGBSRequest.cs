using System;
using Newtonsoft.Json;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.MergeDragons
{
  /// <summary>
  /// Base of every MergeDragons social GBS request: carries the requester id (added by the module)
  /// and the error callback; the subclasses add their data and success callback.
  /// </summary>
  public abstract class BaseMDGBSRequest
  {
    [JsonProperty(PropertyName = "requesterGGClientID")]
    public string RequesterGGClientID;

    [JsonIgnore]
    public Action<GameBackendServiceException> ErrorCallback;

    protected BaseMDGBSRequest(Action<GameBackendServiceException> i_errorCallback)
    {
      ErrorCallback = i_errorCallback;
    }

    public virtual bool Validate()
    {
      return !string.IsNullOrEmpty(RequesterGGClientID) && ErrorCallback != null;
    }
  }
}
