/*
 * Keys for a monster's home and current level, carried object and work left.
 */
using BrataRen.MergeDragons;

public class SyncData_Monster: GGSyncObject
{
	public enum Keys
	{
		HomeLevelID,
		CurrentLevelID,
		CarryObject,
		WorkCapacityLeft,
		Name
	}
}
