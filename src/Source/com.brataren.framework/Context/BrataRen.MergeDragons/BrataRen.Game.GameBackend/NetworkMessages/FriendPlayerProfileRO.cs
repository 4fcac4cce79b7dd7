using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
  /// <summary>
  /// A friend entry of the friend lists: the friend's profile, how the friendship began and its status.
  /// </summary>
  public class FriendPlayerProfileRO
  {
    [JsonProperty(PropertyName = "profileData")]
    public PlayerProfileRO ProfileData;

    [JsonProperty(PropertyName = "source")]
    public string Source;

    [JsonProperty(PropertyName = "status")]
    public int Status;

    public FriendPlayerProfileRO()
    {
    }
  }
}
