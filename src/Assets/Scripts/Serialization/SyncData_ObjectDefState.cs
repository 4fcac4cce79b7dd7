/*
 * Keys for discovered items and tap-arrow state.
 */
using BrataRen.MergeDragons;

public class SyncData_ObjectDefState: GGSyncObject
{
	public enum Keys
	{
		DiscoveredItems,
		JustDiscoveredItems,
		EverTappedForTapArrows,
	}
}
