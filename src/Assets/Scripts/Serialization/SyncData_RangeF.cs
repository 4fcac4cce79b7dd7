using BrataRen.MergeDragons;

public class SyncData_RangeF: GGSyncObject
{
	public enum Keys
	{
		Min,
		Max,
	}
}
