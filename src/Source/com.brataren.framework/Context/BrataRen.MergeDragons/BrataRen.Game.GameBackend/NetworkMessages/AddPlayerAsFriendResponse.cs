using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
  public class AddPlayerAsFriendResponse : BaseMDGBSResponse
  {
  }
}
