/*
 * Serializes purchase counts that live in the static PurchaseHistoryManager, so the instance holds
 * no data of its own. Export and Write read each purchased name and its count from the manager.
 * Import and Read push counts back through SetPurchaseCount. The binary form is a count followed
 * by name/count pairs, with no format number in front.
 */
using BrataRen.MergeDragons;

public class SaveData_PurchaseHistory : IBinarySerialization, ISyncObject
{

	public SaveData_PurchaseHistory()
	{
	}

	public SaveData_PurchaseHistory(GGBinaryReader r)
	{
		Read(r);
	}

	public GGSyncObject Export()
	{
		var result = new SyncData_PurchaseHistroy();
		// With no purchases, no entry is set, so a later Import changes nothing in the manager.
		if (PurchaseHistoryManager.Count > 0)
		{
			GGSyncObject inner = new GGSyncObject();
			foreach (string key in PurchaseHistoryManager.GetPurchasedItemsNames())
			{
				inner.SetValue(key, PurchaseHistoryManager.GetPurchaseCount(key));
			}
			result.SetValue((int)SyncData_PurchaseHistroy.Keys.PurchaseCounts, inner);
		}
		return result;
	}

	public void Import(GGSyncObject syncData)
	{
		// PurchaseHistory per SKU
		SyncData_PurchaseHistroy inner;
		if (syncData.TryGetSyncObject((int)SyncData_PurchaseHistroy.Keys.PurchaseCounts, out inner))
		{
			foreach ( string key in inner.GetKeys())
			{
				PurchaseHistoryManager.SetPurchaseCount(key, inner.GetInt(key));
			}
		}
	}


	public void Write(GGBinaryWriter w)
	{
		w.Write(PurchaseHistoryManager.Count);
		foreach (string cataloguePurchaseName in PurchaseHistoryManager.GetPurchasedItemsNames())
		{
			w.Write(cataloguePurchaseName);
			w.Write(PurchaseHistoryManager.GetPurchaseCount(cataloguePurchaseName));
		}
	}

	public void Read(GGBinaryReader r)
	{
		int purchasedCount = r.Read<int>();
		for (int i = 0; i < purchasedCount; i++)
		{
			// The arguments are evaluated left to right, so the name is read before its count,
			// matching Write.
			PurchaseHistoryManager.SetPurchaseCount(r.Read<string>(), r.Read<int>());
		}
	}

	/// <summary>
	/// The returned instance holds no snapshot. Counts are read from the manager only when Export
	/// or Write is later called.
	/// </summary>
	public static IBinarySerialization GetSaveDataObject()
	{
		SaveData_PurchaseHistory instance = new SaveData_PurchaseHistory();
		return instance;
	}
}
