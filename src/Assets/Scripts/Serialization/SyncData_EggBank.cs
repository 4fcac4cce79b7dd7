/*
 * A single key, CollectedEggs (0), for an egg bank's saved state.
 */
using BrataRen.MergeDragons;

public class SyncData_EggBank: GGSyncObject
{
	public enum Keys
	{
        CollectedEggs,
    }
}
