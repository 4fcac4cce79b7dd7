using BrataRen.MergeDragons;

public class SyncData_Cell: GGSyncObject
{
	public enum Keys
	{
		XIndex,
		YIndex,
		DeathComponent
	}
}
