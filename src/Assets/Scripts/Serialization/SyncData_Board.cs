using BrataRen.MergeDragons;

public class SyncData_Board: GGSyncObject
{
	public enum Keys
	{
		Cells,
		FogMap,
	}
}
