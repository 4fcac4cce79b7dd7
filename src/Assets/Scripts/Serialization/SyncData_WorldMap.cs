using BrataRen.MergeDragons;

public class SyncData_WorldMap: GGSyncObject
{
	// SaveData_Map_World writes the camera under 0 and the most recent level under 1.
	public enum Keys
	{
		Camera,
		MostRecentLevelID,
		LevelMetadata
	}
}
