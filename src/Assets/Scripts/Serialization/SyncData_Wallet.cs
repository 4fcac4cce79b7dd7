using BrataRen.MergeDragons;

public class SyncData_Wallet: GGSyncObject
{
	public enum Keys
	{
		emblems,
		stone,
		premium,
		energy,
		cap_emblems,
		cap_stone,
		cap_premium,
		cap_energy
	}
}
