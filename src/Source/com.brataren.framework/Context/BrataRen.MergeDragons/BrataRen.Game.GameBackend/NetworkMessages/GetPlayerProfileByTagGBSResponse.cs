/*
 * Response body holding the single profile found for the tag, read from "profileData".
 */
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{

  public class GetPlayerProfileByTagGBSResponse : BaseMDGBSResponse
  {
    public GetPlayerProfileByTagGBSResponse()
    { }
      
    [JsonProperty(PropertyName = "profileData")]
    public PlayerProfileRO PlayerProfile;
  }
}
