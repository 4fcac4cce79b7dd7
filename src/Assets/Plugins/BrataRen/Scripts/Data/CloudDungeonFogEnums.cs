/*
 * Names fifteen fog groups with consecutive integer values from 0 to 14.
 */
namespace BrataRen.MergeDragons
{
	public enum CloudDungeonFogGroupID
	{
		Key_A=0,
		Key_B=1,
		Key_C=2,
		Key_D=3,
		Key_E=4,
		Key_F=5,
		Key_G=6,
		Key_H=7,
		Key_I=8,
		Key_J=9,
		Key_K=10,
		Key_L=11,
		Key_M=12,
		Key_N=13,
		Key_O=14,
	}
}
