using BrataRen.MergeDragons;

public class SyncData_EventChallange: GGSyncObject
{
	public enum Keys
	{
		LeaderboardKey,
		HasPlayerEnteredEvent,
		TimeOfEventEnd,
		HasPlayerReceivedFinalReward,
		RawJson,
		CumulativeScore,
	}
}
