using System.Collections.Generic;

/// <summary>
/// How many times the player bought each shop item (by the item's object name). Saved through SaveData_PurchaseHistory;
/// the egg bank uses the counts to pick eggs of things the player buys.
/// </summary>
public static class PurchaseHistoryManager
{
	private static readonly Dictionary<string, int> s_purchaseCounts = new Dictionary<string, int>();

	public static int Count { get { return s_purchaseCounts.Count; } }

	public static List<string> GetPurchasedItemsNames()
	{
		return new List<string>(s_purchaseCounts.Keys);
	}

	public static int GetPurchaseCount(string itemName)
	{
		int count;
		return itemName != null && s_purchaseCounts.TryGetValue(itemName, out count) ? count : 0;
	}

	public static void SetPurchaseCount(string itemName, int count)
	{
		if (string.IsNullOrEmpty(itemName))
		{
			return;
		}
		if (count <= 0)
		{
			s_purchaseCounts.Remove(itemName);
			return;
		}
		s_purchaseCounts[itemName] = count;
	}

	public static void IncPurchaseCount(string itemName)
	{
		SetPurchaseCount(itemName, GetPurchaseCount(itemName) + 1);
	}
}
