namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Holder of the sync layer's shared names, imported by SyncCommand.cs with "using static".
	/// The sync command kinds are the top-level enum SyncCommandType, which every other caller names directly.
	/// </summary>
	public static class MDGlobals
	{
	}
}
