/*
 * Minimal contract for stats objects that expose a single Reset operation.
 */
namespace BrataRen.MergeDragons
{
	public interface IMDStats
	{
		void Reset();
	}
}
