/*
 * Keys for a level's win, loss, star, score and reward stats.
 */
using BrataRen.MergeDragons;

public class SyncData_LevelStats: GGSyncObject
{
	public enum Keys
	{
		TimesWon,
		TimesLost,
		MaxStarsAchieved,
		HighScore,
		BestTime,
		TimesWonSinceLastReward,
		NumProgressRewardsCollected,
		TimesExitedWithoutEnd,
	}
}
