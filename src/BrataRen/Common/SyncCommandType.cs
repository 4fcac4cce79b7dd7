using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Kind of a sync command sent to the save store. The lower-case names are the protocol's action ids
	/// (a command serializes its ActionID by name).
	/// </summary>
	[JsonConverter(typeof(StringEnumConverter))]
	public enum SyncCommandType
	{
		Undefined = 0,
		save = 1,
		patch = 2,
		unsafe_patch = 3,
		clear_file = 4,
		sequence = 5
	}
}
