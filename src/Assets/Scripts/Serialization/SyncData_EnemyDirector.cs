/*
 * Keys for the enemy director's spawn and onslaught state, counts and timers, with second names.
 */
using BrataRen.MergeDragons;

public class SyncData_EnemyDirector: GGSyncObject
{
	public enum SyncKey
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
		// the names the SaveData code uses (same keys)
		NormalSpawnIntervalSeconds = SpawnInterval,
		TotalSpawnedNormal = TotalSpawned,
		TimeRange = OnslaughtTimeRange,
		Timer_Spawn = SpawnTimer,
		Timer_Onslaught = OnslaughtTimer,
		Timer_OnslaughtRapidSpawnTimer = OnslaughtRapidSpawnTimer,
	}
}
