using BrataRen.MergeDragons;

public class SyncData_EventChallange: GGSyncObject
{
	public enum Index
	{
		LeaderboardKey,
		HasPlayerEnteredEvent,
		TimeOfEventEnd,
		HasPlayerReceivedFinalReward,
		/// <summary>
		/// RawJson is 4, the same value that RawLeaderboardJson names.
		/// </summary>
		RawJson,
		CumulativeScore,
		// the names the SaveData code uses (same keys)
		RawLeaderboardJson = RawJson,
	}
}
