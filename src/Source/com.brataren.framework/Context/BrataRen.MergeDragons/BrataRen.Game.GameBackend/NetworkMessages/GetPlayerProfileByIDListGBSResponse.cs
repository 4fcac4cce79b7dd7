/*
 * Response body holding the list of player profiles mapped from "profileDataList".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{

  public class GetPlayerProfileByIDListGBSResponse : BaseMDGBSResponse
  {
    public GetPlayerProfileByIDListGBSResponse()
    { }
      
    [JsonProperty(PropertyName = "profileDataList")]
    public List<PlayerProfileRO> PlayerProfiles;
  }
}
