/*
 * Keys for a monster home's sleeper and relaxer guids and appointment.
 */
using BrataRen.MergeDragons;

public class SyncData_MonsterHome: GGSyncObject
{
	public enum Keys
	{
		SleeperGuids,
		RelaxerGuids,
		SleepTimeAppointment,
	}
}
