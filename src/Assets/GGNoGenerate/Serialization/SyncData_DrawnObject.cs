using BrataRen.MergeDragons;

public class SyncData_DrawnObject: GGSyncObject
{
	public enum Keys
	{
        /// <summary>
        /// Version is 27 and Guid restarts the count at 0, so IsOriginalObjectInitialized is 26 and
        /// a key appended after it would also be 27.
        /// </summary>
        Version=27,    
		Guid = 0,
		PrefabName,
		Position,
		TapsLeft,
		StartingTaps,
		TapCostPaid,
		TapRechargeTimer,
		HarvestChargesLeft,
		StartingHarvestCharges,
		DeathTimer,
		ConstructibleData,
		CustomLootData,
		SpawnChargesLeft,
		DynamicStrength,
		ObjectLabel,
		MonsterData,
		EnemyNexus,
		MonsterHome,
		Hitpoints,
		IsBeingCarried,
		WasDeadWhenSaved,
		AlarmBonusID,
		AlarmBonusStartTime,
		WidthInTiles,
		HeightInTiles,
		RequiresCellPlacement,
		IsOriginalObjectInitialized
	}
}
