using BrataRen.MergeDragons;

public class SyncData_Timer: GGSyncObject
{
	public enum Keys
	{
		TimeLeft,
		OriginalTime,
		TimeRange,
	}
}
