/*
 * Player save keys in a GGSyncObject subclass, plus two constructors that pass straight to the
 * base class. Members without an initializer number on from the member before, starting at 0. The
 * lower block adds second names for the same values, so either spelling reads the same entry.
 */
using BrataRen.MergeDragons;

public class SyncData_Player: GGSyncObject
{
    /// <summary>
    /// Leaves all setup to the base class's parameterless constructor.
    /// </summary>
    public SyncData_Player()
    {
    }

    /// <summary>
    /// Hands copyObj to the matching base constructor and adds nothing of its own.
    /// </summary>
    public SyncData_Player(GGSyncObject copyObj) : base(copyObj)
    {
    }

    public enum Keys
    {
		/// <summary>
		/// Implicit numbering runs ShowingInfoBar = 0, ScrollLockActive = 1, up to Energy = 11, so
		/// inserting a member anywhere above shifts every later implicit value by one.
		/// </summary>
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
		/// <summary>
		/// HasReceivedFreeTimeBoost, CapLife, Life and SaveDataNextLifeTimestamp take 34 to 37 and,
		/// unlike most keys here, get no second name in the block below.
		/// </summary>
		HasReceivedFreeTimeBoost,
		CapLife,
		Life,
		SaveDataNextLifeTimestamp,

		/// <summary>
		/// The explicit 44 skips 38 to 43, so no member in this enum has those values.
		/// </summary>
		CampMergeRequiresOverlap = 44,
		CampAllowChainReactions = 45,
		/// <summary>
		/// With no initializer this takes 46, one past CampAllowChainReactions, which keeps it in
		/// line with the explicit 47 that follows.
		/// </summary>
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
		// the names the SaveData code uses (same keys)
		m_showingInfoBar = ShowingInfoBar,
		m_scrollLockActive = ScrollLockActive,
		m_optOutFromAnalytics = OptOutFromAnalytics,
		m_guidCounter = GuidCounter,
		m_cap_emblems = CapEmblems,
		m_cap_stone = CapStone,
		m_cap_premium = CapPremium,
		m_cap_energy = CapEnergy,
		m_emblems = Emblems,
		m_stone = Stone,
		m_premium = Premium,
		m_energy = Energy,
		next_energy = SaveDataNextEnergyTimestamp,
		m_earnedAdditionalConcurrentHarvesters = EarnedAdditionalConcurrentHarvesters,
		m_mostRecentHomeID = MostRecentHomeId,
		m_unlockedAnyCamps = UnlockedAnyCamps,
		m_wasSavedInLevel = WasSavedInLevel,
		m_savedInLevelID = SavedInLevelId,
		m_permaCostIncs = PermaCostIncs,
		m_purpleStarManagerData = PurpleStarManagerData,
		/// <summary>
		/// This name differs from its target: m_dailyChestSaveData equals DailyQuestData (20), not
		/// a separate daily chest key.
		/// </summary>
		m_dailyChestSaveData = DailyQuestData,
		m_notificationsPermission_asked_1 = NotificationsPermissionAsked1,
		m_notificationsPermission_asked_2 = NotificationsPermissionAsked2,
		spawnedStarGoals = SpawnedStarGoals,
		purchasedAlarmIds = PurchasedAlarmIds,
		totalSleepReduction = TotalSleepReduction,
		eventCurrencyValue = EventCurrencyValue,
		timeOfLastFreeGacha = TimeOfLastFreeGacha,
		startedEvents = StartedEvents,
		timeOfEventEnd = TimeOfEventEnd,
		timeOfLastDailyChest = TimeOfLastDailyChest,
		totalDailyChestsReceived = TotalDailyChestsReceived,
		victoryChestsInventory = VictoryChestsInventory,
		eventsData = EventsData,
		m_campMergeRequiresOverlap = CampMergeRequiresOverlap,
		m_campAllowChainReactions = CampAllowChainReactions,
		m_dragonWakingTimestamp = DragonWakingTimestamp,
		m_totalDragonActions = TotalDragonActions,
		m_socialDragonClaimed = SocialDragonClaimed,
		m_invitesSent = InvitesSent,
		m_inviteResetTimestamp = InviteResetTimestamp,
		m_giftsSent = GiftsSent,
		m_giftResetTimestamp = GiftResetTimestamp,
		m_findFriendsResetTimestamp = FindFriendsResetTimestamp,
		m_cachedFindFriends = CachedFindFriendsIds,
		m_shopSaveData = ShopSaveData,
	}
}
