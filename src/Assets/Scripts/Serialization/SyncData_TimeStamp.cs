using BrataRen.MergeDragons;

public class SyncData_TimeStamp: GGSyncObject
{
	public enum Keys
	{
		Timestamp,
	}
}
