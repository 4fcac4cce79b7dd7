using BrataRen.MergeDragons;

namespace BrataRen.MergeDragons.BrataRen.Game.MergeDragon.Star
{
	public class SyncData_PurpleStarManager: GGSyncObject
	{
		public enum Keys
		{
			PurpleStarAppt,
			PurpleStarsLeft,
		}
	}
}
