using BrataRen.MergeDragons;

public class SyncData_InnerMetrics: GGSyncObject
{
	public enum Keys
	{
		// Total virtual currency spent
		GemsSpent,
		// Total virtual currency purchased
		GemsPurchased,

		// Total IAP purchases
		NumPurchasesMade,
		// Total ads watched
		NumAdsWatched,

		MetricsOn,

		TimeStampFirstSession,

		TimeStampMostRecentSpend,
		TimeStampMostRecentAdDialog,

		HasEverFailedIapVerification,

		DollarsSpent,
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
	}
}
