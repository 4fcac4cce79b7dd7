/*
 * Keys for spending and ad counters, timestamps and once-only analytics flags. Second names
 * differing only in case or underscores map to the same values.
 */
using BrataRen.MergeDragons;

public class SyncData_InnerMetrics: GGSyncObject
{
	public enum Index
	{
		// Total virtual currency spent
		GemsSpent,
		// Total virtual currency purchased
		GemsPurchased,

		// Total IAP purchases
		NumPurchasesMade,
		// Total ads watched
		NumAdsWatched,

		/// <summary>
		/// MetricsOn is 4, coming after the four counters above.
		/// </summary>
		MetricsOn,

		TimeStampFirstSession,

		TimeStampMostRecentSpend,
		TimeStampMostRecentAdDialog,

		HasEverFailedIapVerification,

		DollarsSpent,
		/// <summary>
		/// Values follow declaration order, not level order: Level20Complete is 10, Level10Complete
		/// is 12, Level1Complete is 18. Sorting these members would change every value from here
		/// on.
		/// </summary>
		EventSentLevel20Complete,
		EventSentLevel30Complete,
		EventSentLevel10Complete,
		EventSentLevel100Complete,
		EventSentFirstPurchase,
		EventSentDay30,
		EventSentDay7,
		DollarsSpentVerified,
		EventSentLevel1Complete,
		EventSentLevel5Complete,
		EventSentHomeUnlocked,

		ChestOpenWithGem,
		EventSent5PlusChestsOpenedWithGem,
		EventSent7PlusChestsOpenedWithGem,
		// the names the SaveData code uses (same keys)
		TimeStamp_FirstSession = TimeStampFirstSession,
		TimeStamp_MostRecentSpend = TimeStampMostRecentSpend,
		TimeStamp_MostRecentAdDialog = TimeStampMostRecentAdDialog,
		chestOpenWithGem = ChestOpenWithGem,
		eventSent5PlusChestsOpenedWithGem = EventSent5PlusChestsOpenedWithGem,
		eventSent7PlusChestsOpenedWithGem = EventSent7PlusChestsOpenedWithGem,
		eventSentDay30 = EventSentDay30,
		eventSentDay7 = EventSentDay7,
		eventSentFirstPurchase = EventSentFirstPurchase,
		eventSentHomeUnlocked = EventSentHomeUnlocked,
		eventSentLevel100Complete = EventSentLevel100Complete,
		eventSentLevel10Complete = EventSentLevel10Complete,
		eventSentLevel1Complete = EventSentLevel1Complete,
		eventSentLevel20Complete = EventSentLevel20Complete,
		eventSentLevel30Complete = EventSentLevel30Complete,
		eventSentLevel5Complete = EventSentLevel5Complete,
	}
}
