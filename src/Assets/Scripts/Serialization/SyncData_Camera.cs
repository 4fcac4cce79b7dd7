using BrataRen.MergeDragons;

public class SyncData_Camera: GGSyncObject
{
	public enum Keys
	{
		PositionX,
		PositionY,
		PositionZ,
		OrthographicSize,
	}
}
