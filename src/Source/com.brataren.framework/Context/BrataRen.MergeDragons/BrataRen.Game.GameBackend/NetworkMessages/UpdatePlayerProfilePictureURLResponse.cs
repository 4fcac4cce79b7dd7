using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
  public class UpdatePlayerProfilePictureURLResponse : BaseMDGBSResponse
  {
    [JsonProperty(PropertyName = "playerProfile")]
    public PlayerProfileRO PlayerProfile;
  }
}
