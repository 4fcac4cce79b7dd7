/*
 * Response body holding a single player profile mapped from the "profileData" field.
 */
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{

  public class GetPlayerProfileByIDGBSResponse : BaseMDGBSResponse
  {
    public GetPlayerProfileByIDGBSResponse()
    { }
      
    [JsonProperty(PropertyName = "profileData")]
    public PlayerProfileRO PlayerProfile;
  }
}
