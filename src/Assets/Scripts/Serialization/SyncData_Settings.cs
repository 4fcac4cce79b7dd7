using BrataRen.MergeDragons;

public class SyncData_Settings: GGSyncObject
{
	public enum Keys
	{
		soundOn,
		musicOn,
		tutorialOn,
		noPurchaseModeOn,
		performanceVsBatteryRatio,
		tapConfirmOn,
		campAutonomyOn,
		playerName,
		rvChaliceWatchCount,
		rvChaliceWatchTime,
		rvDragonSleepWatchCount,
		rvDragonSleepWatchTime,
		isPeppeEnabled,
		preferDragonMerge
	}
}
