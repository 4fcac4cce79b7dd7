/*
 * Response body holding sent and received gift lists, mapped from JSON property names; an absent
 * list stays null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
  public class GetGiftListsResponse : BaseMDGBSResponse
  {
    public GetGiftListsResponse()
    {
    }

    [JsonProperty(PropertyName = "sentGiftsList")]
    public List<GiftRequestRO> SentGiftsList;

    [JsonProperty(PropertyName = "receivedGiftsList")]
    public List<GiftRequestRO> ReceivedGiftsList;
  }
}
