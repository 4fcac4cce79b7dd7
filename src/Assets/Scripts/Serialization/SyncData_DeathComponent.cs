/*
 * Keys for a death component's level, hitpoint targets and revival values.
 */
using BrataRen.MergeDragons;

public class SyncData_DeathComponent: GGSyncObject
{
	public enum Keys
	{
		DeadLevel,
		HpTarget,
	    HpMax,
		RevivalPoints,
		RevivalMultiplier
	}
}
