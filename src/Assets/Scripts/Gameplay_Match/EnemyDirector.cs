/*
 * Paces enemy spawning for a level from its EnemyScenario, in two independent streams driven each
 * frame by Update. Normal spawns move from a lead-in wait into repeated intervals, each releasing
 * a random batch spaced by a short timer, until the scenario's total is reached. Onslaughts
 * alternate between a between-waves wait and a wave that releases a computed count of enemies,
 * each wave larger than the last. Setup is deferred until the level has loaded and a few frames
 * have passed. All counters and timers can be written to and restored from save data, and a
 * restored director skips the setup that sizes them.
 */
using System.Collections.Generic;
using UnityEngine;
public class EnemyDirector : Singleton<EnemyDirector>
{
    public const string k_NexusBaseName = "Nexus_Zomblin";
    private const float k_intervalVariationDuringOnslaughtWave = 3f;
    private static RangeF k_maxConcurrentEnemiesTimeout = new RangeF(10, 45);
    /// <summary>
    /// Spaces single spawns inside a normal interval: each spawn calls Reset on it, and the next
    /// spawn waits until it stops running.
    /// </summary>
    private Timer m_rapidSpawnTimer = new Timer(0.3f);
    private EnemyScenarioDefinition Scenario;
    /// <summary>
    /// Setup counts as done once a scenario has been assigned, so Update keeps retrying TrySetup
    /// until then.
    /// </summary>
    private bool SetupComplete { get { return Scenario != null; } }
    private bool m_loadedFromSave = false;
    private EnemyDirectorSpawnStateID m_spawnState;
    private OnslaughtStateID m_onslaughtState;
    /// <summary>
    /// Sum of ItemLevel over all spawner caves at setup; the denominator for the spawn chance.
    /// </summary>
    private int m_initialSpawnPointItemLevelTotal;
    private float m_normalSpawnIntervalSeconds = 0;
    private int m_numToSpawnThisInterval = 0;
    private int m_totalSpawned_Normal = 0;
    private int m_numSpawned_thisOnslaught = 0;
    private int m_numSpawnedThisInterval = 0;
    private Timer m_spawnTimer;
    private int m_onslaughtWave = 0;
    private int m_numToSpawnThisOnslaught = 0;
    private Timer m_onslaughtTimer;
    private RangeF m_onslaughtTimeRange;
    private Timer m_onslaughtRapidSpawnTimer;
    private void TrySetup()
    {
        if (Game.Instance.CurrentLevel == null || Game.Instance.CurrentLevel.LoadComplete == false)
            return;
        // The frame counter only advances once the level has loaded, so setup proceeds on the
        // sixth call after loading.
        if (FirstFramesPassed() == false)
            return;
        Scenario = Game.Instance.CurrentLevel.Data.EnemyScenario;
        if (Scenario == null)
        {
            // A level without a scenario needs no director, so the component is removed.
            GameObject.Destroy(this);
            return;
        }
        // A restored director already has its counters and timers from InitFromSaveData, so only
        // Scenario is assigned here.
        if (m_loadedFromSave == false)
        {
            m_initialSpawnPointItemLevelTotal = GetSpawnPointItemLevelTotalLeft();
            if (m_initialSpawnPointItemLevelTotal == 0)
            {
                GuiManager.ErrorMessage("EnemyDirector exists for this level, but there are no Zomblin Caves. (Maybe they're under clouds, in which case cool. Either way, this doesn't cause any problems, just making sure you meant to do it.");
            }
            if (Scenario.HasOnslaughts)
            {
                m_onslaughtRapidSpawnTimer = new Timer();
                // The between-wave wait is scaled by the level's target time, e.g. a range of 0.1
                // to 0.2 with a target of 600 gives 60 to 120 seconds.
                m_onslaughtTimeRange = new RangeF(Scenario.Onslaught_BetweenWaveTimeRange.Min * Game.Instance.CurrentLevel.Data.TimeTarget_Good
                    , Scenario.Onslaught_BetweenWaveTimeRange.Max * Game.Instance.CurrentLevel.Data.TimeTarget_Good);
                m_onslaughtTimer = new Timer(m_onslaughtTimeRange);
                // Starts the first wave's countdown, so the onslaught state begins as
                // BetweenWaves.
                SetUpNextOnslaught();
            }
            Init_SetUpSpawnInterval();
        }
    }
    private int m_firstFrameCount = 0;
    private bool FirstFramesPassed()
    {
        m_firstFrameCount++;
        return m_firstFrameCount > 5;
    }
    /// <summary>
    /// Returns 0 when no spawner category exists; a cave that is gone from the category list stops
    /// counting, which lowers the total.
    /// </summary>
    private int GetSpawnPointItemLevelTotalLeft()
    {
        List<DrawnObject> spawnPoints = null;
        if (DrawnObject.CategoryObjects.ContainsKey(CategoryID.ZomblinSpawner))
            spawnPoints = DrawnObject.CategoryObjects[CategoryID.ZomblinSpawner];
        if (spawnPoints == null)
            return 0;
        int total = 0;
        foreach (DrawnObject spawnPoint in spawnPoints)
        {
            total += spawnPoint.Definition.ItemLevel;
        }
        return total;
    }
    private float GetSpawnChanceModulator()
    {
        // Both checks guard the division below, and a chance of 0 means no spawn once every cave
        // is gone.
        if (m_initialSpawnPointItemLevelTotal == 0 || GetSpawnPointItemLevelTotalLeft() == 0)
        {
            return 0;
        }
        // The chance falls as caves are lost, e.g. 6 of an initial 12 item levels left gives 0.5.
        return (float)GetSpawnPointItemLevelTotalLeft() / m_initialSpawnPointItemLevelTotal;

    }
    private bool SpawnChanceSucceeds()
    {
        return Globals.Chance(GetSpawnChanceModulator());
    }
    private void Update()
    {
        if (SetupComplete == false)
        {
            TrySetup();
            return;
        }
        // Spawning halts while paused, when the debug switch is on, or once the level is complete;
        // timers then do not advance either.
        if (Game.IsSimulationPaused() == false
            && DEBUG.EnemiesOff == false && Game.Instance.CurrentLevel.State != LevelStateID.Complete)
        {
            UpdateNormalSpawns();
            if (Scenario.HasOnslaughts)
                UpdateOnslaughts();
        }
    }
    private void UpdateNormalSpawns()
    {
        // The interval timer advances in every state, including after normal spawns are finished.
        m_spawnTimer.Update(Time.deltaTime);
        if (m_spawnState == EnemyDirectorSpawnStateID.LeadInToSpawnZone)
            UpdateNormalSpawns_LeadInToSpawnZone();
        else if (m_spawnState == EnemyDirectorSpawnStateID.InSpawnZone)
            UpdateNormalSpawns_InSpawnZone();
        else if (m_spawnState != EnemyDirectorSpawnStateID.FinishedNormalSpawns)
        {
            GuiManager.ErrorMessage("Hey dude. You aren't handling a state in the EnemeyDirector Update: " + m_spawnState);
        }
    }
    private void UpdateNormalSpawns_LeadInToSpawnZone()
    {
        if (m_spawnTimer.Done)
        {
            SetUpNextSpawnInterval();
            m_spawnState = EnemyDirectorSpawnStateID.InSpawnZone;
        }
    }
    private void UpdateNormalSpawns_InSpawnZone()
    {
        // Nothing is released until the interval timer has stopped running.
        if (m_spawnTimer.Going)
            return;
        m_rapidSpawnTimer.Update(Time.deltaTime);
        if (m_rapidSpawnTimer.Going == false)
        {
            // When too many enemies are alive, the batch is abandoned and a new interval begins
            // rather than spawning over the limit.
            if (Enemy.GetNumLivingEnemies() > Scenario.MaxConcurrentEnemies)
            {
                SetUpNextSpawnInterval();
                return;
            }
            // Only successful spawns count toward the scenario total, but each attempt uses up a
            // slot in the current batch.
            if (TrySpawnAnEnemy())
                m_totalSpawned_Normal++;
            m_numSpawnedThisInterval++;
            m_rapidSpawnTimer.Reset();
            // Once the total is reached the state is terminal for normal spawns.
            if (m_totalSpawned_Normal >= Scenario.TotalEnemiesAllowed)
            {
                m_spawnState = EnemyDirectorSpawnStateID.FinishedNormalSpawns;
                return;
            }
            if (m_numSpawnedThisInterval >= m_numToSpawnThisInterval)
            {
                SetUpNextSpawnInterval();
            }
        }
    }
    private void Init_SetUpSpawnInterval()
    {
        float totalSeconds = Game.Instance.CurrentLevel.Data.TimeTarget_Good;
        // The span of the spawn window, e.g. a target of 600 s and a range of 0.1 to 0.9 gives 540
        // - 60 = 480 s.
        float spawnIntervalMaxSeconds = (totalSeconds * Scenario.SpawnTimerRange.Max) - (totalSeconds * Scenario.SpawnTimerRange.Min);
        float averageSpawnPerInterval = Scenario.SpawnAtOnceRange.Midpoint;
        // Expected number of batches, e.g. 30 enemies at an average of 3 per batch gives 10
        // batches, so each interval lasts 480 / 10 = 48 s.
        float totalIntervals = Scenario.TotalEnemiesAllowed / averageSpawnPerInterval;
        m_normalSpawnIntervalSeconds = spawnIntervalMaxSeconds / totalIntervals;
        m_spawnTimer = new Timer(m_normalSpawnIntervalSeconds);
    }
    private void SetUpNextSpawnInterval()
    {
        m_spawnTimer.Reset();
        m_numSpawnedThisInterval = 0;
        // A new batch size is drawn for each interval.
        m_numToSpawnThisInterval = Scenario.SpawnAtOnceRange.Random();
        // The batch is trimmed so the total is not exceeded, e.g. 4 drawn with 28 of 30 already
        // spawned becomes 2.
        if (m_numToSpawnThisInterval + m_totalSpawned_Normal > Scenario.TotalEnemiesAllowed)
        {
            m_numToSpawnThisInterval = Scenario.TotalEnemiesAllowed - m_totalSpawned_Normal;
        }
    }
    private void UpdateOnslaughts()
    {
        // The wave timer advances before the state check, including in the Null state.
        m_onslaughtTimer.Update(Time.deltaTime);
        if (m_onslaughtState == OnslaughtStateID.Null)
            return;
        if (m_onslaughtState == OnslaughtStateID.BetweenWaves)
            UpdateOnslaughts_BetweenWaves();
        else if (m_onslaughtState == OnslaughtStateID.Wave)
            UpdateOnslaughts_Wave();
        else
        {
            GuiManager.ErrorMessage("Hey bro. You aren't handling a state in the EnemeyDirector Update: " + m_onslaughtState);
        }
    }
    private void UpdateOnslaughts_BetweenWaves()
    {
        // A wave begins when the countdown started in SetUpNextOnslaught stops running.
        if (m_onslaughtTimer.Going == false)
        {
            m_onslaughtState = OnslaughtStateID.Wave;
        }
    }
    private void UpdateOnslaughts_Wave()
    {
        m_onslaughtRapidSpawnTimer.Update(Time.deltaTime);
        if (m_onslaughtRapidSpawnTimer.Going == false)
        {
            // Every attempt counts toward the wave's size, whether or not the spawn chance
            // succeeds.
            TrySpawnAnEnemy();
            m_numSpawned_thisOnslaught++;
            m_onslaughtRapidSpawnTimer.Reset();
            // A finished wave immediately schedules the next one, so onslaughts repeat for the
            // rest of the level.
            if (m_numSpawned_thisOnslaught >= m_numToSpawnThisOnslaught)
                SetUpNextOnslaught();
        }
    }
    private void SetUpNextOnslaught()
    {
        m_onslaughtWave++;
        m_numSpawned_thisOnslaught = 0;
        m_onslaughtState = OnslaughtStateID.BetweenWaves;
        m_onslaughtTimer.Reset();
        m_numToSpawnThisOnslaught = Scenario.Onslaught_NumEnemiesRange.Random();
        // Each wave grows with its index, e.g. wave 3 with 10 drawn and a multiplier of 0.5 adds
        // (3 - 1) * 0.5 * 10 = 10, giving 20.
        m_numToSpawnThisOnslaught += (int)(((float)m_onslaughtWave - 1) * Scenario.Onslaught_WaveEnemyAdditiveMutliplier * m_numToSpawnThisOnslaught);
        // Spreads the wave over a drawn duration, e.g. 60 s over 20 enemies gives 3 s per spawn.
        float timePerSpawn = Scenario.Onslaught_WaveDurationTimeRange.Random() / m_numToSpawnThisOnslaught;
        // Widens the per-spawn gap by 1.5 s either side, e.g. 3 s becomes 1.5 to 4.5 s.
        RangeF range = new RangeF(timePerSpawn - k_intervalVariationDuringOnslaughtWave / 2, timePerSpawn + k_intervalVariationDuringOnslaughtWave / 2);
        // Keeps the lower bound non-negative when the per-spawn gap is under 1.5 s.
        range.ClampMinAt(0);
        m_onslaughtRapidSpawnTimer.Set(range);
    }
    public void Cheat_SpawnNextEnemy()
    {
        // Also advances the lead-in straight into the spawn zone; once normal spawns are finished,
        // it forces one enemy instead.
        m_spawnTimer.TimeTravelTo(0);
        if (m_spawnState == EnemyDirectorSpawnStateID.LeadInToSpawnZone)
            m_spawnState = EnemyDirectorSpawnStateID.InSpawnZone;
        if (m_spawnState == EnemyDirectorSpawnStateID.FinishedNormalSpawns)
        {
            Globals.LogUnityMessage("Finished all " + Scenario.TotalEnemiesAllowed + "enemy spawns. Forcing an enemy.");
            ForceAnEnemy();
        }
    }
    public void ForceNextOnslaught()
    {
        m_onslaughtTimer.TimeTravelTo(0);
    }
    public void ForceAnEnemy()
    {
        SpawnAnEnemy();
    }
    /// <summary>
    /// Returns whether an enemy was spawned, so the caller can count only successes.
    /// </summary>
    private bool TrySpawnAnEnemy()
    {
        if (SpawnChanceSucceeds())
        {
            SpawnAnEnemy();
            return true;
        }
        return false;
    }
    private void SpawnAnEnemy()
    {
        Vector2 spawnPosition;
        // Caves are preferred; without any, a random outer-ring cell is used, favouring dead cells
        // when there are any.
        MetaCell spawnCave = GetSpawnPosition_Caves();
        if (spawnCave != null)
            spawnPosition = spawnCave.Center;
        else
            spawnPosition = GetCellToSpawnIn_FreeForm().Center;
        // The object name is built from the base name, a random level and a suffix, e.g. level 2
        // gives "Nexus_Zomblin2_Root".
        DrawnObject drawnObject = DrawnObject.Create(k_NexusBaseName + Scenario.EnemyLevelsRange.Random() + "_Root", null, -0.5f);
        drawnObject.SetRootPosition(spawnPosition);
    }
    private MetaCell GetSpawnPosition_Caves()
    {
        List<DrawnObject> caveSpawnPoints = null;
        if (DrawnObject.CategoryObjects.ContainsKey(CategoryID.ZomblinSpawner))
            caveSpawnPoints = DrawnObject.CategoryObjects[CategoryID.ZomblinSpawner];
        if (caveSpawnPoints == null || caveSpawnPoints.Count == 0)
            return null;
        return Globals.RandomElement<DrawnObject>(caveSpawnPoints).m_metaCell;
    }
    private Cell GetCellToSpawnIn_FreeForm()
    {
        if (Board.Instance.OutterRingDeadCells.Count > 0)
            return Globals.RandomElement<Cell>(Board.Instance.OutterRingDeadCells);
            return Globals.RandomElement<Cell>(Board.Instance.OutterRingCells);
    }
    public SaveData_EnemyDirector GetSaveDataObject()
    {
        // Saving before setup still produces data, with the timers and range left null by the
        // null-conditional reads below.
        if (SetupComplete == false)
            Globals.RecordException(ExceptionID.NullEnemyDirector, "EnemyDirector is not setup but is queried to be saved; frame count: "
                + m_firstFrameCount);
        SaveData_EnemyDirector saveData = new SaveData_EnemyDirector();
        saveData.m_spawnState = m_spawnState;
        saveData.m_onslaughtState = m_onslaughtState;
        saveData.m_normalSpawnIntervalSeconds = m_normalSpawnIntervalSeconds;
        saveData.m_numToSpawnThisInterval = m_numToSpawnThisInterval;
        saveData.m_totalSpawned_Normal = m_totalSpawned_Normal;
        saveData.m_numSpawned_thisOnslaught = m_numSpawned_thisOnslaught;
        saveData.m_numSpawnedThisInterval = m_numSpawnedThisInterval;
        saveData.m_onslaughtWave = m_onslaughtWave;
        saveData.m_numToSpawnThisOnslaught = m_numToSpawnThisOnslaught;
        saveData.m_onslaughtTimeRange = m_onslaughtTimeRange?.GetSaveDataObject();
        saveData.m_spawnTimer = m_spawnTimer?.GetSaveDataObject();
        saveData.m_onslaughtTimer = m_onslaughtTimer?.GetSaveDataObject();
        saveData.m_onslaughtRapidSpawnTimer = m_onslaughtRapidSpawnTimer?.GetSaveDataObject();
        saveData.m_initialSpawnPointItemLevelTotal = m_initialSpawnPointItemLevelTotal;
        return saveData;
    }
    public void InitFromSaveData(SaveData_EnemyDirector data)
    {
        m_loadedFromSave = data.m_spawnTimer != null; // (none when saved before its setup, which then runs as for a new level)
        m_spawnState = data.m_spawnState;
        m_onslaughtState = data.m_onslaughtState;
        m_normalSpawnIntervalSeconds = data.m_normalSpawnIntervalSeconds;
        m_numToSpawnThisInterval = data.m_numToSpawnThisInterval;
        m_totalSpawned_Normal = data.m_totalSpawned_Normal;
        m_numSpawned_thisOnslaught = data.m_numSpawned_thisOnslaught;
        m_numSpawnedThisInterval = data.m_numSpawnedThisInterval;
        m_onslaughtWave = data.m_onslaughtWave;
        m_numToSpawnThisOnslaught = data.m_numToSpawnThisOnslaught;
        // A null range stays null, as it does for scenarios without onslaughts.
        m_onslaughtTimeRange = data.m_onslaughtTimeRange == null ? null : new RangeF(data.m_onslaughtTimeRange);
        m_spawnTimer = new Timer(data.m_spawnTimer);
        m_onslaughtTimer = new Timer(data.m_onslaughtTimer);
        m_onslaughtRapidSpawnTimer = new Timer(data.m_onslaughtRapidSpawnTimer);
        m_initialSpawnPointItemLevelTotal = data.m_initialSpawnPointItemLevelTotal; //probably doesn't have to be saved.
    }
}
