// A dragon's definition: the base object columns plus its work (sheet "_Data_Monster Definitions"; columns
// Prefab and the object columns, Monster Type, Work Capacity, Harvests?, Build Speed Multiplier,
// Harvest Speed Multiplier, Move Speed (Normal), Move Speed (Fast), Move Speed (Carry), Interaction Range).
public class MonsterDefinition : BeingDefinition
{
    private const string k_DataResourceFileName = "_Data_Monster Definitions";

    public MonsterTypeID MonsterType;
    public int WorkCapacity;
    public bool Harvests;
    public float BuildSpeedMultiplier = 1f;
    public float HarvestSpeedMultiplier = 1f;

    public static void LoadMonsterDefs()
    {
        var db = new ExcelTextDatabase(k_DataResourceFileName);
        foreach (ExcelRow row in db.Rows)
        {
            if (!row["Prefab"].HasValue) continue;
            var def = new MonsterDefinition();
            def.LoadRowBaseData(row);
            def.LoadRowMonsterData(row);
            AddDefinitionToDictionary(def);
        }
        // The chains again, with the dragons' definitions in place of the plain ones (their merges go along them).
        BuildDiscoveryChains();
    }

    private void LoadRowMonsterData(ExcelRow row)
    {
        Type = MatchObjectDefinitionTypeID.Monster;
        if (row["Monster Type"].HasValue) MonsterType = row["Monster Type"].Enum<MonsterTypeID>();
        WorkCapacity = row["Work Capacity"];
        Harvests = row["Harvests?"];
        if (row["Build Speed Multiplier"].HasValue) BuildSpeedMultiplier = row["Build Speed Multiplier"];
        if (row["Harvest Speed Multiplier"].HasValue) HarvestSpeedMultiplier = row["Harvest Speed Multiplier"];
        WalkSpeed = row["Move Speed (Normal)"];
        FastSpeed = row["Move Speed (Fast)"];
        CarrySpeed = row["Move Speed (Carry)"].HasValue ? (float)row["Move Speed (Carry)"] : WalkSpeed;
        InteractionRange = row["Interaction Range"];
        Matchable = row["Matchable"].HasValue ? (bool)row["Matchable"] : true;
    }
}
