using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
  public class UpdatePlayerProfileCampDataResponse : BaseMDGBSResponse
  {
    [JsonProperty(PropertyName = "playerProfile")]
    public PlayerProfileRO PlayerProfile;
  }
}
