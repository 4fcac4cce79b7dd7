using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
  /// <summary>
  /// A friend request received by the player and not yet answered.
  /// </summary>
  public class ActiveFriendRequestRO
  {
    [JsonProperty(PropertyName = "requestKey")]
    public string RequestKey;

    [JsonProperty(PropertyName = "friendSource")]
    public string FriendSource;

    [JsonProperty(PropertyName = "requestStatus")]
    public int RequestStatus;

    [JsonProperty(PropertyName = "requesterPlayerProfile")]
    public PlayerProfileRO RequesterPlayerProfile;

    public ActiveFriendRequestRO()
    {
    }
  }
}
