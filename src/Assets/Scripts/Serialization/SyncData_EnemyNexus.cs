using BrataRen.MergeDragons;

public class SyncData_EnemyNexus: GGSyncObject
{
	public enum SyncKey
	{
		EnemyPrefabName,
		/// <summary>
		/// IsSpawned is 1; the Spawned alias below is the same key.
		/// </summary>
		IsSpawned,
		// the names the SaveData code uses (same keys)
		Spawned = IsSpawned,
	}
}
