using BrataRen.MergeDragons;

public class SyncData_HomeStats: GGSyncObject
{
	public enum Keys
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
		HomeSleepDiscount,
		BestHomeId
	}
}
