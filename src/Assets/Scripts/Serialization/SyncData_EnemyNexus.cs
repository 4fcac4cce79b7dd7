using BrataRen.MergeDragons;

public class SyncData_EnemyNexus: GGSyncObject
{
	public enum Keys
	{
		EnemyPrefabName,
		IsSpawned
	}
}
