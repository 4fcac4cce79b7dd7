using System.Collections.Generic;

/// <summary>
/// The discoveries menu: keeps the objects discovered since the player last looked (restored from the level save),
/// in the order they were found.
/// </summary>
public static class Menu_ItemsDiscovered
{
	public static List<MatchObjectDefinition> NewDiscoveries = new List<MatchObjectDefinition>();

	public static void AddToNewDiscoveryList(MatchObjectDefinition def)
	{
		if (def != null && !NewDiscoveries.Contains(def))
		{
			NewDiscoveries.Add(def);
		}
	}
}
