using BrataRen.MergeDragons;

public class SyncData_FogMap: GGSyncObject
{
	public enum Index
	{
		/// <summary>
		/// Map is 0; FogMapIDs below is the same key, not a second one.
		/// </summary>
		Map,
		// the names the SaveData code uses (same keys)
		FogMapIDs = Map,
	}
}
