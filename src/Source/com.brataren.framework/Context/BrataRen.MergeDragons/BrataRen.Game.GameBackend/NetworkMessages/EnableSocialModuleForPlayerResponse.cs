using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
  public class EnableSocialModuleForPlayerResponse : BaseMDGBSResponse
  {
    [JsonProperty(PropertyName = "playerProfile")]
    public PlayerProfileRO PlayerProfile;
  }
}
