/*
 * Keys for a saved level, plus HasData, which treats a level as holding data only when its
 * DrawnObjects sub-object is present and non-empty.
 */
using BrataRen.MergeDragons;

public class SyncData_Level: GGSyncObject
{
	public static bool HasData(GGSyncObject levelObj)
	{
		if (levelObj.IsEmpty())
		{
			return false;
		}

		GGSyncObject testObj;

		// The key is cast to int, so DrawnObjects is looked up as 2. Entries under any other key
		// never make this return true.
		if (levelObj.TryGetSyncObject((int)SyncData_Level.Keys.DrawnObjects, out testObj))
		{
			if (testObj.IsEmpty() == false)
			{
				return true;
			}
		}

		return false;
	}

	public enum Keys
	{
		CurrentPoints,
		BoardData,
		DrawnObjects,
		Camera,
		Goals,
		PlayTime,
		EnemyDirector,
		RewardsSavedToFile,
		MapVersion,
		IsLevelComplete,
		TimeRemaining,
		NumTimePurchases,
		AssetMapVersion,
	}
}
