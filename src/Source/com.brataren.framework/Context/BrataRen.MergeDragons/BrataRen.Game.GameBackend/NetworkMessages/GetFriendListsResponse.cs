/*
 * Response body for the friend-list request, holding active, hidden and blocked friend profile
 * lists mapped by JSON property names. Any list missing from the JSON stays null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{

  public class GetFriendListsResponse : BaseMDGBSResponse
  {
    public GetFriendListsResponse()
    {
    }

    [JsonProperty(PropertyName = "activeFriendsList")]
    public List<FriendPlayerProfileRO> ActiveFriendsList;

    [JsonProperty(PropertyName = "hiddenFriendsList")]
    public List<FriendPlayerProfileRO> HiddenFriendsList;

    [JsonProperty(PropertyName = "blockedPlayersList")]
    public List<FriendPlayerProfileRO> BlockedPlayersList;
  }
}
