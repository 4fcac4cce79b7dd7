using BrataRen.MergeDragons;

public class SyncData_Tutorial: GGSyncObject
{
	public enum Keys
	{
		TipsShown
	}
}
