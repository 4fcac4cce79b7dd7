/*
 * Response body holding the suggested player profiles, read from "randomPlayersList"; the field
 * stays null if it is absent from the JSON.
 */
#region USING_DIRECTIVES

using System.Collections.Generic;
using Newtonsoft.Json;

#endregion

namespace BrataRen.MergeDragons
{

  public class GetRandomFriendSuggestionsResponse : BaseMDGBSResponse
  {
    public GetRandomFriendSuggestionsResponse()
    {
    }

    [JsonProperty(PropertyName = "randomPlayersList")]
    public List<PlayerProfileRO> RandomFriendSuggestions;
  }
}
