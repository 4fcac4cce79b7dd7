/// <summary>
/// Holds the saved state of the enemy spawn director and converts it between two forms: a keyed
/// sync object (Export and Import) and a sequential binary stream (Write and Read). Each
/// constructor picks one source to fill the fields from. The binary form writes a format number
/// first, then the two enum states as names, then the counters, then four nested objects, then one
/// final int, and Read must consume them in exactly that order. The two forms handle null nested
/// objects differently: Export omits their keys, while Write substitutes default instances so that
/// Read can always build all four.
/// </summary>
public class SaveData_EnemyDirector : BrataRen.MergeDragons.ISyncObject
{

    /// <summary>
    /// Written first by Write. Read loads fields only when the stored number is at least 1, so any
    /// new layout needs a matching branch in Read.
    /// </summary>
    public const int Format = 1;
    public EnemyDirectorSpawnStateID m_spawnState;
    public OnslaughtStateID m_onslaughtState;
    public float m_normalSpawnIntervalSeconds;
    public int m_numToSpawnThisInterval;
    public int m_totalSpawned_Normal;
    public int m_numSpawned_thisOnslaught;
    public int m_numSpawnedThisInterval;
    public int m_onslaughtWave;
    public int m_numToSpawnThisOnslaught;
    public SaveData_RangeF m_onslaughtTimeRange;
    public SaveData_Timer m_spawnTimer;
    public SaveData_Timer m_onslaughtTimer;
    public SaveData_Timer m_onslaughtRapidSpawnTimer;
    public int m_initialSpawnPointItemLevelTotal;

    public SaveData_EnemyDirector()
    {
    }

    /// <summary>
    /// Reads one record starting at the reader's current position, leaving the reader just past it.
    /// </summary>
    public SaveData_EnemyDirector(GGBinaryReader r)
    {
        Read(r);
    }

    public SaveData_EnemyDirector(SyncData_EnemyDirector syncData)
    {
        Import(syncData);
    }

    public BrataRen.MergeDragons.GGSyncObject Export()
    {
        var syncObject = new BrataRen.MergeDragons.GGSyncObject();
        // Enums are stored as ints here but as names in Write, so the sync form and the binary
        // form are not interchangeable.
        syncObject.SetValue((int)SyncData_EnemyDirector.SyncKey.SpawnState, (int)m_spawnState);
        syncObject.SetValue((int)SyncData_EnemyDirector.SyncKey.OnslaughtState, (int)m_onslaughtState);
        syncObject.SetValue((int)SyncData_EnemyDirector.SyncKey.NormalSpawnIntervalSeconds, m_normalSpawnIntervalSeconds);
        syncObject.SetValue((int)SyncData_EnemyDirector.SyncKey.NumToSpawnThisInterval, m_numToSpawnThisInterval);
        syncObject.SetValue((int)SyncData_EnemyDirector.SyncKey.TotalSpawnedNormal, m_totalSpawned_Normal);
        syncObject.SetValue((int)SyncData_EnemyDirector.SyncKey.NumSpawnedThisOnslaught, m_numSpawned_thisOnslaught);
        syncObject.SetValue((int)SyncData_EnemyDirector.SyncKey.NumSpawnedThisInterval, m_numSpawnedThisInterval);
        syncObject.SetValue((int)SyncData_EnemyDirector.SyncKey.OnslaughtWave, m_onslaughtWave);
        syncObject.SetValue((int)SyncData_EnemyDirector.SyncKey.NumToSpawnThisOnslaught, m_numToSpawnThisOnslaught);
        // A null nested object is left out of the sync object rather than written empty, so
        // Import's TryGetSyncObject finds the key missing.
        if (m_onslaughtTimeRange != null)
            syncObject.SetValue((int)SyncData_EnemyDirector.SyncKey.TimeRange, m_onslaughtTimeRange.Export());
        if (m_spawnTimer != null)
            syncObject.SetValue((int)SyncData_EnemyDirector.SyncKey.Timer_Spawn, m_spawnTimer.Export());
        if (m_onslaughtTimer != null)
            syncObject.SetValue((int)SyncData_EnemyDirector.SyncKey.Timer_Onslaught, m_onslaughtTimer.Export());
        if (m_onslaughtRapidSpawnTimer != null)
            syncObject.SetValue((int)SyncData_EnemyDirector.SyncKey.Timer_OnslaughtRapidSpawnTimer, m_onslaughtRapidSpawnTimer.Export());
        syncObject.SetValue((int)SyncData_EnemyDirector.SyncKey.InitialSpawnPointItemLevelTotal, m_initialSpawnPointItemLevelTotal);
        return syncObject;
    }
    public void Import(BrataRen.MergeDragons.GGSyncObject syncData)
    {
        m_spawnState = (EnemyDirectorSpawnStateID)syncData.GetInt((int)SyncData_EnemyDirector.SyncKey.SpawnState);
        m_onslaughtState = (OnslaughtStateID)syncData.GetInt((int)SyncData_EnemyDirector.SyncKey.OnslaughtState);
        m_normalSpawnIntervalSeconds = syncData.GetFloat((int)SyncData_EnemyDirector.SyncKey.NormalSpawnIntervalSeconds);
        m_numToSpawnThisInterval = syncData.GetInt((int)SyncData_EnemyDirector.SyncKey.NumToSpawnThisInterval);
        m_totalSpawned_Normal = syncData.GetInt((int)SyncData_EnemyDirector.SyncKey.TotalSpawnedNormal);
        m_numSpawned_thisOnslaught = syncData.GetInt((int)SyncData_EnemyDirector.SyncKey.NumSpawnedThisOnslaught);
        m_numSpawnedThisInterval = syncData.GetInt((int)SyncData_EnemyDirector.SyncKey.NumSpawnedThisInterval);
        m_onslaughtWave = syncData.GetInt((int)SyncData_EnemyDirector.SyncKey.OnslaughtWave);
        m_numToSpawnThisOnslaught = syncData.GetInt((int)SyncData_EnemyDirector.SyncKey.NumToSpawnThisOnslaught);

        // When a key is absent the field is left untouched. On a fresh instance it stays null, and
        // calling Import on a reused instance keeps its old range or timer.
        if (syncData.TryGetSyncObject((int)SyncData_EnemyDirector.SyncKey.TimeRange, out SyncData_RangeF syncDataRangeF))
            m_onslaughtTimeRange = new SaveData_RangeF(syncDataRangeF);

        if (syncData.TryGetSyncObject((int)SyncData_EnemyDirector.SyncKey.Timer_Spawn, out SyncData_Timer syncDataTimer_Spawn))
            m_spawnTimer = new SaveData_Timer(syncDataTimer_Spawn);

        if (syncData.TryGetSyncObject((int)SyncData_EnemyDirector.SyncKey.Timer_Onslaught, out SyncData_Timer syncDataTimer_Onslaught))
            m_onslaughtTimer = new SaveData_Timer(syncDataTimer_Onslaught);

        if (syncData.TryGetSyncObject((int)SyncData_EnemyDirector.SyncKey.Timer_OnslaughtRapidSpawnTimer, out SyncData_Timer syncDataTimer_OnslaughtRapidSpawnTimer))
            m_onslaughtRapidSpawnTimer = new SaveData_Timer(syncDataTimer_OnslaughtRapidSpawnTimer);

        // Read last only to mirror Export's order; keyed lookup does not depend on order.
        m_initialSpawnPointItemLevelTotal = syncData.GetInt((int)SyncData_EnemyDirector.SyncKey.InitialSpawnPointItemLevelTotal);
    }

    public void Write(GGBinaryWriter w)
    {
        w.Write(Format);
        // Saved by name, and Read turns the name back into a value with Globals.GetEnumValue.
        // Renaming an enum member therefore affects existing saves, while reordering its values
        // does not.
        w.Write(m_spawnState.ToString());
        w.Write(m_onslaughtState.ToString());
        w.Write(m_normalSpawnIntervalSeconds);
        w.Write(m_numToSpawnThisInterval);
        w.Write(m_totalSpawned_Normal);
        w.Write(m_numSpawned_thisOnslaught);
        w.Write(m_numSpawnedThisInterval);
        w.Write(m_onslaughtWave);
        w.Write(m_numToSpawnThisOnslaught);
        (m_onslaughtTimeRange ?? new SaveData_RangeF()).Write(w);
        (m_spawnTimer ?? new SaveData_Timer()).Write(w);
        (m_onslaughtTimer ?? new SaveData_Timer()).Write(w);
        (m_onslaughtRapidSpawnTimer ?? new SaveData_Timer()).Write(w);
        // The four nested objects above are always written, using a new default instance in place
        // of null. This keeps the stream layout fixed, so a null field comes back from Read as a
        // non-null default object.
        w.Write(m_initialSpawnPointItemLevelTotal);
    }
    public void Read(GGBinaryReader r)
    {
        // The format int must be consumed before anything else. With a value of 0 or less, only
        // this int is read and every field keeps its prior value.
        var format = r.Read<int>();
        // Reused as a buffer for both enum names.
        string stringEnum = string.Empty;

        if (format >= 1)
        {
            stringEnum = r.Read<string>();
            m_spawnState = Globals.GetEnumValue<EnemyDirectorSpawnStateID>(stringEnum);
            stringEnum = r.Read<string>();
            m_onslaughtState = Globals.GetEnumValue<OnslaughtStateID>(stringEnum);
            m_normalSpawnIntervalSeconds = r.Read<float>();
            m_numToSpawnThisInterval = r.Read<int>();
            m_totalSpawned_Normal = r.Read<int>();
            m_numSpawned_thisOnslaught = r.Read<int>();
            m_numSpawnedThisInterval = r.Read<int>();
            m_onslaughtWave = r.Read<int>();
            m_numToSpawnThisOnslaught = r.Read<int>();
            // Each nested constructor reads its own record from the same stream, so these four
            // calls must follow Write's order: range, spawn timer, onslaught timer, rapid-spawn
            // timer.
            m_onslaughtTimeRange = new SaveData_RangeF(r);
            m_spawnTimer = new SaveData_Timer(r);
            m_onslaughtTimer = new SaveData_Timer(r);
            m_onslaughtRapidSpawnTimer = new SaveData_Timer(r);
            // Must come after the nested records, matching its position as the last value in
            // Write.
            m_initialSpawnPointItemLevelTotal = r.Read<int>();
        }
    }
}
