using BrataRen.MergeDragons;

public class SyncData_EnemyDirector: GGSyncObject
{
	public enum Keys
	{
		SpawnState,
		OnslaughtState,
		SpawnInterval,
		NumToSpawnThisInterval,
		TotalSpawned,
		NumSpawnedThisOnslaught,
		NumSpawnedThisInterval,
		OnslaughtWave,
		NumToSpawnThisOnslaught,
		OnslaughtTimeRange,
		SpawnTimer,
		OnslaughtTimer,
		OnslaughtRapidSpawnTimer,
		InitialSpawnPointItemLevelTotal,
	}
}
