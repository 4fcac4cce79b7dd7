using BrataRen.MergeDragons;

public class SyncData_Constructible: GGSyncObject
{
	/// <summary>
	/// Values run 0 to 2 by position; append new keys so stored numbers keep their meaning.
	/// </summary>
	public enum Keys
	{
		TargetPrefabName,
		TimeLeft,
		SpeedUpCost,
	}
}
