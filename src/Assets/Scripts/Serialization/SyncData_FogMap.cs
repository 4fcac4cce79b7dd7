using BrataRen.MergeDragons;

public class SyncData_FogMap: GGSyncObject
{
	public enum Keys
	{
		Map,
	}
}
