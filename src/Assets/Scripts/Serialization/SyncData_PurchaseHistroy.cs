using BrataRen.MergeDragons;

public class SyncData_PurchaseHistroy: GGSyncObject
{
	public enum Keys
	{
		/// <summary>
		/// PurchasedItems is 0; PurchaseCounts below names the same key.
		/// </summary>
		PurchasedItems,
		// the names the SaveData code uses (same keys)
		PurchaseCounts = PurchasedItems,
	}
}
