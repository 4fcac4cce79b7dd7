/// <summary>
/// Permanent shop price increments: buying an item that has a "Perma-Increment Tag" raises, for good, the price of
/// every item with the same tag by the item's increment. Saved in the player data (SaveData_PermaCostIncs).
/// </summary>
public static class PermaCostIncManager
{
	private static UberDictionary<string, int> s_increments = NewIncrements();

	public static void ItemPurchasedWithIncrementTag(string tag, int increment)
	{
		if (string.IsNullOrEmpty(tag) || increment <= 0)
		{
			return;
		}
		s_increments[tag] = GetIncrementValue(tag) + increment;
	}

	public static int GetIncrementValue(string tag)
	{
		int value;
		return tag != null && s_increments.TryGetValue(tag, out value) ? value : 0;
	}

	public static SaveData_PermaCostIncs GetSaveDataObject()
	{
		SaveData_PermaCostIncs saveData = new SaveData_PermaCostIncs();
		saveData.PermaIncrements = NewIncrements();
		foreach (var pair in s_increments)
		{
			saveData.PermaIncrements.Add(pair.Key, pair.Value);
		}
		return saveData;
	}

	public static void InitFromSaveData(SaveData_PermaCostIncs saveData)
	{
		s_increments = NewIncrements();
		if (saveData == null || saveData.PermaIncrements == null)
		{
			return;
		}
		foreach (var pair in saveData.PermaIncrements)
		{
			s_increments[pair.Key] = pair.Value;
		}
	}

	private static UberDictionary<string, int> NewIncrements()
	{
		return new UberDictionary<string, int>("PermaCostIncrements", "PermaCostIncManager.cs");
	}
}
