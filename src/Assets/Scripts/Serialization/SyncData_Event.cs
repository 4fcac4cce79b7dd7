using BrataRen.MergeDragons;

public class SyncData_Event: GGSyncObject
{
	public enum Keys
	{
		EventId,
		EventProgress,
		HasUserStartedEvent,
		TimeOfLastFreeGacha,
		TimeOfEventEnd,
		HasTeaserBeenShown,
		HasEventStartedBeenShown,
		EventName,
		RewardIds,
		RewardProgressThresholds,
		HasUserSeenEventOverPopup,
		HasUserSeenDoubleOffer,
		EventAtlasName,
		EventIconName,
	}
}
