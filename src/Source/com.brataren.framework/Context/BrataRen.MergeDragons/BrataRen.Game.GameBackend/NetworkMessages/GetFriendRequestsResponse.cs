/*
 * Response body holding incoming friend requests and the IDs of requests already sent, each mapped
 * from its JSON property; missing lists stay null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{

  public class GetFriendRequestsResponse : BaseMDGBSResponse
  {
    public GetFriendRequestsResponse()
    {
    }

    [JsonProperty(PropertyName = "activeFriendRequestsList")]
    public List<ActiveFriendRequestRO> ActiveFriendRequestsList;

    [JsonProperty(PropertyName = "activeSentFriendRequestsIDList")]
    public List<string> ActiveSentFriendRequestsIDList;
  }
}
