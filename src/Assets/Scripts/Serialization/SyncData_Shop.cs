using BrataRen.MergeDragons;

public class SyncData_Shop: GGSyncObject
{
	public enum Keys
	{
		UnlocksActivatedByPlayer,
		HardCoinIDsPurchased,
		m_dailyPass,
		DidPurchasePremiumLand,
		DidPurchaseStarterPack,
		EventTimedOffersPurchased,
		PurchasedTimedBundleChests,
		PurchasedProgressionDupes,
		SmartTimedShopEntries,
		DidPurchasePremiumLand2,
		DidPurchasePremiumLand3,
		ShopLimitedItems,
	}
}
