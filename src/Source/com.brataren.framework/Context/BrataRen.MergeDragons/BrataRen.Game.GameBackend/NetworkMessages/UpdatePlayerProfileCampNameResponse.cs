using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
  public class UpdatePlayerProfileCampNameResponse : BaseMDGBSResponse
  {
    [JsonProperty(PropertyName = "playerProfile")]
    public PlayerProfileRO PlayerProfile;
  }
}
