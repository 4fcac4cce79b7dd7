/*
 * A single key, LabelText (0), for an object label component.
 */
using BrataRen.MergeDragons;

public class SyncData_ObjectLabelComponent: GGSyncObject
{
	public enum Keys
	{
		LabelText,
	}
}
