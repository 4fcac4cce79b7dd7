using UnityEngine;

// How a spawner object (Component_Spawner) makes things, from the "Spawn: ..." columns of the object definitions
// sheet: every pulse (seconds drawn from a range) it drops a count of loot within a radius; it has a number of
// charges per cycle unless infinite.
public class SpawnBehaviorDefinition
{
    public LootTable SpawnNearby_LootTable;
    public RangeF SpawnPulseSecondsRange = new RangeF(10f, 10f);
    public RangeI SpawnCountPerPulse = new RangeI(1, 1);
    public float SpawnRadius = 1f;
    public int SpawnCycleCharges;
    public bool HasInfiniteSpawns;
    public bool ShowProgressBar;
    public bool SuppressSpawnSwoop;
    public AudioClip SFX_SpawnItem;

    // The spawn behavior of a definitions row, or null where the row spawns nothing.
    public static SpawnBehaviorDefinition FromRow(ExcelRow row)
    {
        if (!row["Spawn: Loot"].HasValue) return null;
        var def = new SpawnBehaviorDefinition();
        def.SpawnNearby_LootTable = Globals.TryGetLoot(row["Spawn: Loot"].String());
        if (row["Spawn: Pulse Seconds"].HasValue) def.SpawnPulseSecondsRange = row["Spawn: Pulse Seconds"];
        if (row["Spawn: Count Per Pulse"].HasValue) def.SpawnCountPerPulse = row["Spawn: Count Per Pulse"];
        if (row["Spawn: Radius"].HasValue) def.SpawnRadius = row["Spawn: Radius"];
        def.SpawnCycleCharges = row["Spawn: Charges"];
        def.HasInfiniteSpawns = !row["Spawn: Charges"].HasValue || def.SpawnCycleCharges < 0;
        def.ShowProgressBar = row["Spawn: Show Progress Bar"];
        def.SuppressSpawnSwoop = row["Spawn: Suppress Swoop"];
        if (row["Spawn: Sound"].HasValue) def.SFX_SpawnItem = Resources.Load<AudioClip>(row["Spawn: Sound"].String());
        return def;
    }
}
