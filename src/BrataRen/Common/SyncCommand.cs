/*
 * Contract for sync commands that expose a type identifier, serialized to JSON under the name
 * actionID.
 */
using static BrataRen.MergeDragons.MDGlobals;
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
	public interface ISyncCommand
	{
		[JsonProperty(PropertyName = "actionID")]
		SyncCommandType ActionID { get; }
	}
}
