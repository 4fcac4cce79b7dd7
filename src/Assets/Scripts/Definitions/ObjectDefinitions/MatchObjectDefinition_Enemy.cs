/// <summary>
/// Holds the tuning for one enemy type, read from the "Enemy Definitions" spreadsheet resource:
/// movement speeds, idle time, the chance of an evil action, and the weight, level cap and timing
/// for each evil action. LoadEnemyDefs builds one definition per sheet row and registers it through
/// AddDefinitionToDictionary. Enemy reads it back through its EnemyDef property when it chooses and
/// runs actions.
/// </summary>
public class EnemyDefinition : BeingDefinition
{
    public RangeF IdleTimeRange;
    public float Chance_EvilAction;
    public float AttackObjectRange;
    public float Weight_Break;
    public float Weight_KillTile;
    public float Weight_Steal;
    public bool Breaks;
    public bool KillsTiles;
    public bool Steals;
    public int Break_UpToLevel;
    public RangeF SecondsToAttackForRange;
    public int KillTile_UpToLevel;
    public float KillTile_Seconds;
    public int Steal_UpToLevel;
    public float Steal_SecondsPerLevel;
    public string ChannelSpellPrefabEffectName;
    private const string k_DataResourceFileName = "_Data_Enemy Definitions";
    private const string k_DataTabName = "Enemy Definitions";
    public static void LoadEnemyDefs()
    {
        LoadSheet();
    }
    private static void LoadSheet()
    {
        ExcelTextDatabase enemyCsv = new ExcelTextDatabase(k_DataResourceFileName);
        foreach (ExcelRow row in enemyCsv.Rows)
        {
            // Rows whose Prefab cell is empty are skipped, so blank or spacer rows in the sheet
            // produce no definition.
            if (string.Compare(row["Prefab"], string.Empty) == 0)
                continue;
            EnemyDefinition enemyDefinition = new EnemyDefinition();
            // Base fields load first; LoadRowEnemyData then sets Type and the enemy-specific
            // fields.
            enemyDefinition.LoadRowBaseData(row);
            enemyDefinition.LoadRowEnemyData(row);
            AddDefinitionToDictionary(enemyDefinition);
        }
    }
    private void LoadRowEnemyData(ExcelRow row)
    {
        this.Type = MatchObjectDefinitionTypeID.Enemy;
        WalkSpeed = row["Move Speed (Normal)"];
        FastSpeed = row["Move Speed (Fast)"];
        IdleTimeRange = row["Idle Time Range Seconds"];
        Chance_EvilAction = row["Evil Action Chance"];
        AttackObjectRange = row["Attack Object Range"];
        ChannelSpellPrefabEffectName = row["Channel Spell Particle Prefab"];
        // Each action group is read only when its Weight cell has a value. Otherwise its weight
        // and limits stay at 0 and its flag stays false, and Enemy.ChooseEvilAction never adds
        // that action to its bag.
        if (row["Break Obj: Weight"].HasValue)
        {
            Weight_Break = row["Break Obj: Weight"];
            Break_UpToLevel = row["Break Obj: Up to Level"];
            SecondsToAttackForRange = row["Break Obj: Seconds to Attack For"];
            Breaks = true;
        }
        if (row["Kill Tile: Weight"].HasValue)
        {
            Weight_KillTile = row["Kill Tile: Weight"];
            KillTile_UpToLevel = row["Kill Tile: Death Level"];
            KillTile_Seconds = row["Kill Tile: Seconds"];
            KillsTiles = true;
        }
        if (row["Steal: Weight"].HasValue)
        {
            Weight_Steal = row["Steal: Weight"];
            Steal_UpToLevel = row["Steal: Up To Level"];
            Steal_SecondsPerLevel = row["Steal: Secs per Item Level"];
            Steals = true;
        }
        RequiresCellPlacement = false;
        ImmuneToDeathComponent = true;
    }
}
