using BrataRen.MergeDragons;

public class SyncData_Player: GGSyncObject
{
    public SyncData_Player()
    {
    }

    public SyncData_Player(GGSyncObject copyObj) : base(copyObj)
    {
    }

    public enum Keys
    {
		ShowingInfoBar,
        ScrollLockActive,
		OptOutFromAnalytics,

		GuidCounter,

		CapEmblems,
		CapStone,
		CapPremium,
		CapEnergy,
		Emblems,
		Stone,
		Premium,
		Energy,
		SaveDataNextEnergyTimestamp,

		EarnedAdditionalConcurrentHarvesters,

		MostRecentHomeId,
		UnlockedAnyCamps,

		WasSavedInLevel,
		SavedInLevelId,

		PermaCostIncs,

		PurpleStarManagerData,
		DailyQuestData,
		NotificationsPermissionAsked1,
		NotificationsPermissionAsked2,

		SpawnedStarGoals,
		PurchasedAlarmIds,
		TotalSleepReduction,

		EventCurrencyValue,
		TimeOfLastFreeGacha,
		StartedEvents,
		TimeOfEventEnd,
		TimeOfLastDailyChest,
		TotalDailyChestsReceived,
		VictoryChestsInventory,
		EventsData,
		HasReceivedFreeTimeBoost,
		CapLife,
		Life,
		SaveDataNextLifeTimestamp,

		CampMergeRequiresOverlap = 44,
		CampAllowChainReactions = 45,
		DragonWakingTimestamp,
		TotalDragonActions = 47,
		SocialDragonClaimed = 48,
		InvitesSent = 49,
		InviteResetTimestamp = 50,
		GiftsSent = 51,
		GiftResetTimestamp = 52,
		FindFriendsResetTimestamp = 53,
		CachedFindFriendsIds = 54,
		ShopSaveData = 55,
    }
}
