/*
 * Lists the ways a level can end; numbering starts at 1, so 0 matches no member.
 */
namespace BrataRen.MergeDragons
{
	public enum EnumLevelEndStatus
	{
		SUCCESS                 = 1,
		LOSE                    = 2,
		LEAVE                   = 3,
		CAMP                    = 4,
		RESTART                 = 5,
	}
}
