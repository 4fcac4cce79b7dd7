using UnityEngine;

// How enemies attack a level (sheet "_Data_Enemy Scenarios", one row per scenario, named by "Scenario ID"; a level
// names its scenario in "Enemy Scenario ID"). Time ranges of the normal spawns are parts (0..1) of the level's good
// time; onslaughts come in waves.
public class EnemyScenarioDefinition
{
    private const string k_DataResourceFileName = "_Data_Enemy Scenarios";

    public static UberDictionary<string, EnemyScenarioDefinition> Scenarios = new UberDictionary<string, EnemyScenarioDefinition>("Scenarios", "EnemyScenarioDefinition.cs");

    public string ID;
    public RangeI EnemyLevelsRange = new RangeI(1, 1);
    public int TotalEnemiesAllowed;
    public int MaxConcurrentEnemies = 1;
    public RangeF SpawnTimerRange = new RangeF(0f, 1f);
    public RangeI SpawnAtOnceRange = new RangeI(1, 1);
    public bool HasOnslaughts;
    public RangeF Onslaught_BetweenWaveTimeRange = new RangeF(0f, 0f);
    public RangeF Onslaught_WaveDurationTimeRange = new RangeF(0f, 0f);
    public RangeI Onslaught_NumEnemiesRange = new RangeI(0, 0);
    public float Onslaught_WaveEnemyAdditiveMutliplier;

    public static void LoadEnemyScenarioDefs()
    {
        Scenarios.Clear();
        var db = new ExcelTextDatabase(k_DataResourceFileName);
        foreach (ExcelRow row in db.Rows)
        {
            if (!row["Scenario ID"].HasValue) continue;
            var def = new EnemyScenarioDefinition();
            def.ID = row["Scenario ID"];
            if (row["Enemy Levels"].HasValue) def.EnemyLevelsRange = row["Enemy Levels"];
            def.TotalEnemiesAllowed = row["Total Enemies"];
            if (row["Max Concurrent Enemies"].HasValue) def.MaxConcurrentEnemies = row["Max Concurrent Enemies"];
            if (row["Spawn Timer Range"].HasValue) def.SpawnTimerRange = row["Spawn Timer Range"];
            if (row["Spawn At Once"].HasValue) def.SpawnAtOnceRange = row["Spawn At Once"];
            def.HasOnslaughts = row["Onslaught: Enemies"].HasValue;
            if (def.HasOnslaughts)
            {
                def.Onslaught_NumEnemiesRange = row["Onslaught: Enemies"];
                def.Onslaught_BetweenWaveTimeRange = row["Onslaught: Time Between Waves"];
                def.Onslaught_WaveDurationTimeRange = row["Onslaught: Wave Duration"];
                def.Onslaught_WaveEnemyAdditiveMutliplier = row["Onslaught: Wave Enemy Additive Multiplier"];
            }
            Scenarios[def.ID] = def;
        }
    }
}
