/*
 * A single key, Version (0), for a level's version record.
 */
using BrataRen.MergeDragons;

public class SyncData_LevelVersion: GGSyncObject
{
	public enum Keys
	{
		Version,
	}
}
