using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
  public class UpdatePlayerMetaProfileResponse : BaseMDGBSResponse
  {
    [JsonProperty(PropertyName = "playerProfile")]
    public PlayerProfileRO PlayerProfile;
  }
}
