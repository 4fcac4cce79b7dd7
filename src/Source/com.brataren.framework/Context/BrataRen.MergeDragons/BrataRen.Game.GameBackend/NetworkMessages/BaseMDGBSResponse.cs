using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
  /// <summary>
  /// Base of every MergeDragons social GBS response: the result status and type sent by the backend.
  /// </summary>
  public abstract class BaseMDGBSResponse
  {
    [JsonProperty(PropertyName = "status")]
    public string Status;

    [JsonProperty(PropertyName = "type")]
    public string Type;
  }
}
