/*
 * Keys for a daily pass's gem rate, day counts and timestamps.
 */
using BrataRen.MergeDragons;

public class SyncData_DailyPass: GGSyncObject
{
	public enum Keys
	{
    GemsPerDay,            
    TotalDaysStartedWith,
    DaysCollected,       
    DaysLeftToCollect,     
    CreationTime,          
    LastCollectedTime,     
    LastUpdatedTime,		
	}
}
