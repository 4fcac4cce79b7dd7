using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
  public class UnblockPlayerResponse : BaseMDGBSResponse
  {
  }
}
