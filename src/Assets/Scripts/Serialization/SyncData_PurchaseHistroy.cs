using BrataRen.MergeDragons;

public class SyncData_PurchaseHistroy: GGSyncObject
{
	public enum Keys
	{
		PurchasedItems,
	}
}
