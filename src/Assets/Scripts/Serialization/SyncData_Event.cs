/*
 * Keys for an event's id, progress, timing, shown-popup flags, rewards and art names, plus short
 * second names.
 */
using BrataRen.MergeDragons;

public class SyncData_Event: GGSyncObject
{
	public enum Index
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
		// the names the SaveData code uses (same keys)
		Progress = EventProgress,
		Started = HasUserStartedEvent,
		Free = TimeOfLastFreeGacha,
		End = TimeOfEventEnd,
		Teaser = HasTeaserBeenShown,
		Enter = HasEventStartedBeenShown,
		Name = EventName,
		Rewards = RewardIds,
		Progs = RewardProgressThresholds,
		UpSlPop = HasUserSeenEventOverPopup,
		DbOffer = HasUserSeenDoubleOffer,
		AtlasName = EventAtlasName,
		IconName = EventIconName,
	}
}
