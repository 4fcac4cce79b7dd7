/*
 * A single key, PermaIncrements (0), for permanent cost increments.
 */
using BrataRen.MergeDragons;

public class SyncData_PermaCostIncs: GGSyncObject
{
	public enum Keys
	{
		PermaIncrements,
	}
}
