/*
 * Keys for a loot bundle's prefab names and instances.
 */
using BrataRen.MergeDragons;

public class SyncData_LootBundle: GGSyncObject
{
	public enum Keys
	{
		LootPrefabNames,
		LootInstances
	}
}
