using BrataRen.MergeDragons;

public class SyncData_VictoryChest: GGSyncObject
{
	public enum Keys
	{
		ChestPrefabName,
		TimeUnlockStarted,
		HasStartedUnlocking,
	}
}
