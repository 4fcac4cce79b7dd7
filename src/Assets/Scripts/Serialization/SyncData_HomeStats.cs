using BrataRen.MergeDragons;

public class SyncData_HomeStats: GGSyncObject
{
	public enum Index
	{
		DragonPower,
		UnhealedLand,
		HealedLand,
		FogTilesLeft,
		RunningScore,
		BestDragon1,
		BestDragon2,
		BestDragon3,
		StarsEarned,
		/// <summary>
		/// HomeSleepDiscount is 9, a value shared with the HomeSleepDis alias.
		/// </summary>
		HomeSleepDiscount,
		BestHomeId,
		// the names the SaveData code uses (same keys)
		HomeSleepDis = HomeSleepDiscount,
	}
}
