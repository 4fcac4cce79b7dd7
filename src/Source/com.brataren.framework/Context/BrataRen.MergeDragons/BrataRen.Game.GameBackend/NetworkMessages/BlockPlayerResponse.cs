using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
  public class BlockPlayerResponse : BaseMDGBSResponse
  {
  }
}
