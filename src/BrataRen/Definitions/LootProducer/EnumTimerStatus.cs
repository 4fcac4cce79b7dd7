/*
 * Timer lifecycle states; STOPPED is 0, so it is the enum's default value.
 */
namespace BrataRen.MergeDragons
{
	public enum EnumTimerStatus
	{
		STOPPED                 = 0,
		STARTED                 = 1,
		PAUSED                  = 2,
		EXPIRED                 = 3,
	}
}
