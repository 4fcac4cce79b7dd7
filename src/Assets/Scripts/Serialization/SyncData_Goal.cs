/*
 * Keys for a goal's id, completion count and flags.
 */
using BrataRen.MergeDragons;

public class SyncData_Goal: GGSyncObject
{
	public enum Keys
	{
		LocalID,
		TimesDoneSoFar,
		IsCompleted,
		EverViewed,
	}
}
