/*
 * Converts level and meta-game save records between live fields and two stored forms: a sequential
 * binary stream via GGBinaryWriter and GGBinaryReader, and a keyed GGSyncObject tree via Export
 * and Import. Most binary Write methods lead with the class's Format number, and Read branches on
 * the number it finds, so older streams still load and later fields fall back to defaults. Because
 * the binary stream is positional, each Read must consume fields in exactly the order Write
 * produced them. Sync data instead uses fixed integer slots, and each Import looks up the slots
 * its Export fills. SaveData_Level also keeps a static CurrentLoadedData slot that
 * DisposeLoadedData empties.
 */
using System;
using BrataRen.MergeDragons;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sirenix.Serialization;

/// <summary>
/// Save record for one level's in-progress state. Fields added after the first binary format are
/// read only when the stored format number is high enough; otherwise they get defaults.
/// </summary>
public class SaveData_Level : IBinarySerialization, ISyncObject
{
	/// <summary>
	/// Process-wide holder for the loaded level record. DisposeLoadedData sets it to null and then
	/// calls Globals.GarbageCollect so the record can be reclaimed.
	/// </summary>
	public static SaveData_Level CurrentLoadedData;

	/// <summary>
	/// Read consumes the stream by position. Raising this number therefore needs a matching `format
	/// &gt;= N` block in Read, placed where Write emits the new field.
	/// </summary>
	public const int Format = 8;
	/// <summary>
	/// -1 marks a version that was never read. Binary Read sets it only for streams of format 5 or
	/// later, so older saves keep -1.
	/// </summary>
	public int m_mapVersion = -1;
	public int m_currentPoints = 0;
	public SaveData_Board m_boardData = null;
	public List<SaveData_DrawnObject> m_drawnObjectsData = null;
	public SaveData_Camera m_cameraData = null;
	public List<SaveData_Goal> m_goals = null;

    // added for Format 4
    public SaveData_Timer m_playTimeData = null;
	/// <summary>
	/// Guards m_enemyDirector in both Write and Export. In the binary stream this flag comes before
	/// the director, so Read knows whether director bytes follow.
	/// </summary>
	public bool m_enemyDirector_exists = false;
    public SaveData_EnemyDirector m_enemyDirector = null;
    public bool m_rewardsSavedToFile = false;

    // added for Format 6
    public bool m_levelComplete = false;

    // added for Format 7
    public float m_timeRemaining = 0f; // -1 if level has no timer
    /// <summary>
    /// Set to 0 when an older stream without format 7 data is read.
    /// </summary>
    public int m_numTimePurchases = 0;

    /// <summary>
    /// Filled only from binary streams of format 8 or later. Older streams keep the empty-string
    /// default.
    /// </summary>
    public string m_assetMapVersion = string.Empty;

    public SaveData_Level() { }

	public SaveData_Level( GGBinaryReader r ) { Read( r ); }

    public SaveData_Level (GGSyncObject syncData) { Import(syncData); }

    /// <summary>
    /// Builds a keyed sync object with fixed slots 0 to 12. Nested objects in slots 1 to 6 are
    /// stored only when present. The scalar slots 0 and 7 to 12 are always set. Import reads the
    /// same slot numbers back.
    /// </summary>
    public GGSyncObject Export()
    {
        SyncData_Level level = new SyncData_Level();
        level.SetValue(0, m_currentPoints);
        if (m_boardData != null)
        {
            level.SetValue(1, m_boardData.Export());
        }
        if (m_drawnObjectsData != null)
        {
            GGSyncObject drawnObjects = new GGSyncObject();
            foreach (SaveData_DrawnObject obj in m_drawnObjectsData)
            {
                // Entries that are null or have no prefab name are left out. Each kept entry is
                // keyed by its guid rather than its list position.
                if (obj != null && !string.IsNullOrEmpty(obj.m_prefabName))
                {
                    drawnObjects.SetValue((int)obj.m_guid, obj.Export());
                }
            }
            level.SetValue(2, drawnObjects);
        }
        if (m_cameraData != null)
        {
            level.SetValue(3, m_cameraData.Export());
        }
        if (m_goals != null)
        {
            GGSyncObject goals = new GGSyncObject();
            foreach (SaveData_Goal goal in m_goals)
            {
                if(goal != null)
                {
                    // Goals are keyed by m_localID, not by their index in the list.
                    goals.SetValue(goal.m_localID, goal.Export());
                }
            }
            level.SetValue(4, goals);
        }
        if (m_playTimeData != null)
        {
            level.SetValue(5, m_playTimeData.Export());
        }
        // Both the flag and a non-null director are required. Import sets the flag from whether
        // slot 6 exists, so a set flag with a null director comes back false after a round trip.
        if (m_enemyDirector_exists && m_enemyDirector != null)
        {
            level.SetValue(6, m_enemyDirector.Export());
        }
        level.SetValue(7, m_rewardsSavedToFile);
        level.SetValue(8, m_mapVersion);
        level.SetValue(9, m_levelComplete);
        level.SetValue(10, m_timeRemaining);
        level.SetValue(11, m_numTimePurchases);
        level.SetValue(12, m_assetMapVersion);

        return level;
    }

    /// <summary>
    /// Restores fields from the slots Export uses. When a nested slot is absent, its field is left
    /// as it was, with one exception: m_enemyDirector_exists is always overwritten with the lookup
    /// result. The scalar slots are read unconditionally.
    /// </summary>
    public void Import(GGSyncObject syncData)
    {
        m_currentPoints = syncData.GetInt(0);
        SyncData_Board board;
        if (syncData.TryGetSyncObject(1, out board))
        {
            m_boardData = new SaveData_Board(board);
        }
        GGSyncObject instanceData;
        if (syncData.TryGetSyncObject(2, out instanceData))
        {
            m_drawnObjectsData = new List<SaveData_DrawnObject>();
            // Entries come back unordered, so list order after import need not match the exported
            // order. Null and empty entries are skipped.
            foreach (SyncData_DrawnObject drawnObj in instanceData.GetUnorderedList<SyncData_DrawnObject>())
            {
                if (drawnObj != null && !drawnObj.IsEmpty())
                {
                    SaveData_DrawnObject data = new SaveData_DrawnObject(drawnObj);
                    m_drawnObjectsData.Add(data);
                }
            }
        }
        else
        {
            // Only a warning is logged here; m_drawnObjectsData keeps its previous value, which is
            // null on a freshly constructed record.
            Debug.LogWarning("Drawn objects not found in level data import!!");
        }
        SyncData_Camera cameraData;
        if (syncData.TryGetSyncObject(3, out cameraData))
        {
            m_cameraData = new SaveData_Camera(cameraData);
        }
        GGSyncObject goals;
        if(syncData.TryGetSyncObject(4, out goals))
        {
            m_goals = new List<SaveData_Goal>();
            foreach (SyncData_Goal goal in goals.GetUnorderedList<SyncData_Goal>())
            {
                SaveData_Goal data = new SaveData_Goal(goal);
                m_goals.Add(data);
            }
        }
        SyncData_Timer playTimeData;
        if (syncData.TryGetSyncObject(5, out playTimeData))
        {
            m_playTimeData = new SaveData_Timer(playTimeData);
        }
        SyncData_EnemyDirector enemyDirector;
        m_enemyDirector_exists = syncData.TryGetSyncObject(6, out enemyDirector);
        if (m_enemyDirector_exists)
        {
            m_enemyDirector = new SaveData_EnemyDirector(enemyDirector);
        }
        m_rewardsSavedToFile = syncData.GetBool(7);
        m_mapVersion = syncData.GetInt(8);
        m_levelComplete = syncData.GetBool(9);
        m_timeRemaining = syncData.GetFloat(10);
        m_numTimePurchases = syncData.GetInt(11);
        m_assetMapVersion = syncData.GetString(12);
    }

    /// <summary>
    /// Drops the static reference before requesting a collection, so the old record is no longer
    /// reachable through this class when the collection runs.
    /// </summary>
    public static void DisposeLoadedData()
    {
        CurrentLoadedData = null;
        Globals.GarbageCollect();
    }


    /// <summary>
    /// Emits fields in the order Read expects for format 8. The board, drawn-object list, camera,
    /// goal list and play-time data are dereferenced without checks, so all must be non-null before
    /// calling. The enemy director is needed only when its flag is set.
    /// </summary>
    public void Write( GGBinaryWriter w )
	{
		w.Write( Format );
		w.Write( m_mapVersion );
        w.Write(m_currentPoints);
        m_boardData.Write(w);
        w.Write(m_drawnObjectsData.Count);
        foreach(SaveData_DrawnObject obj in m_drawnObjectsData) { obj.Write( w ); }
        m_cameraData.Write(w);
        w.Write(m_goals.Count);
        foreach(SaveData_Goal goal in m_goals)
        { goal.Write( w ); }

        m_playTimeData.Write(w);
        w.Write(m_enemyDirector_exists);
        if (m_enemyDirector_exists)
        {
            m_enemyDirector.Write(w);
        }
        w.Write(m_rewardsSavedToFile);
        w.Write(m_levelComplete);
        w.Write(m_timeRemaining);
        w.Write(m_numTimePurchases);
        w.Write(m_assetMapVersion);
	}

	/// <summary>
	/// Reads only the format number and, for format 5 or later, the map version, then stops. The
	/// reader is left just past that point, so this suits a quick version check rather than a full
	/// load. For older formats it returns the value m_mapVersion already held, -1 on a fresh
	/// object.
	/// </summary>
	public int ReadOnlyToMapVersion( GGBinaryReader r)
    {
        Read(r, true);
        return m_mapVersion;
    }

    public void Read( GGBinaryReader r )
	{
        Read(r, false);
    }
    /// <summary>
    /// Each `format &gt;= N` block reads the fields added in format N, in the order Write emits
    /// them. Skipping a block for an older stream leaves those fields at their initial or default
    /// values.
    /// </summary>
    private void Read(GGBinaryReader r, bool stopAfterMapVersionObtained)
    {
        int format = r.Read<int>();

        // From format 5 on, the map version sits directly after the format number. Older streams
        // continue straight to the points.
        if (format >= 5)
        {
            m_mapVersion = r.Read<int>();
        }
        
        if (stopAfterMapVersionObtained)
        {
            return;
        }

        // A format 0 stream holds nothing past the number, so points stay 0 and the board and
        // drawn-object list stay null.
        if (format >= 1)
        {
            m_currentPoints = r.Read<int>();

            m_boardData = new SaveData_Board(r);

            int drawnObjCount = r.Read<int>();
            m_drawnObjectsData = new List<SaveData_DrawnObject>();
            for (int i = 0; i < drawnObjCount; ++i)
            {
                m_drawnObjectsData.Add(new SaveData_DrawnObject(r));
            }
        }
        if (format >= 2)
        {
            m_cameraData = new SaveData_Camera(r);
        }
        // The goal list is created for every format, so pre-format-3 streams yield an empty list
        // rather than null.
        m_goals = new List<SaveData_Goal>();
        if (format >= 3)
        {
            int goalCount = r.Read<int>();
            for (int i = 0; i < goalCount; ++i)
            {
                // A goal that throws ends goal loading. The error is shown and the goals read so
                // far are kept. Example: with goalCount 5 and a failure on the third goal, i is 2
                // and two goals remain. The rest of the record is then read from the reader's
                // current position.
                try
                {
                    m_goals.Add(new SaveData_Goal(r));
                }
                catch (Exception e)
                {
                    GuiManager.ErrorMessage(e, "Error loading goals for this level. Expected " + goalCount
                                                   + " goals, but only found " + i + ".\n"
                                                   + "Will let the rest of the goals reset to default data.");
                    break;
                }
            }
        }
        // Format 4 data is read inside a try block. Streams older than format 4 take the same
        // default path a failed read takes, so m_playTimeData is never left null for Write.
        if (format >= 4)
        {
            TryLoadFormat_4_Data(r);
        }
        else
        {
            FailedToLoadFormat_4_Data_UseDefaults();
        }
        if (format >= 6)
        {
            TryLoadFormat_6_Data(r);
        }
        else
        {
            FailedToLoadFormat_6_Data_UseDefaults();
        }
        // Streams older than format 7 are treated as having no timer (-1) and no purchases.
        if (format >= 7)
        {
            m_timeRemaining = r.Read<float>();
            m_numTimePurchases = r.Read<int>();
        }
        else
        {
            m_timeRemaining = -1f;
            m_numTimePurchases = 0;
        }
        // Older streams keep the empty-string default because no else branch runs.
        if (format >= 8)
        {
            m_assetMapVersion = r.Read<string>();
        }
    }

    /// <summary>
    /// If any read here throws, the default step replaces only the timer. A director flag or
    /// director that was read before the failure stays as read.
    /// </summary>
    private void TryLoadFormat_4_Data(GGBinaryReader r)
    {
        try
        {
            m_playTimeData = new SaveData_Timer(r);
            m_enemyDirector_exists = r.Read<bool>();
            if (m_enemyDirector_exists)
            {
                m_enemyDirector = new SaveData_EnemyDirector(r);
            }
            m_rewardsSavedToFile = r.Read<bool>();
        }
        catch (Exception e)
        {
            GuiManager.ErrorMessage(e, "Failed to load Format 4 data for current level. Using default values.");
            FailedToLoadFormat_4_Data_UseDefaults();
        }
    }
    /// <summary>
    /// Builds play-time data from a new Timer. m_enemyDirector_exists and m_rewardsSavedToFile keep
    /// whatever values they already had.
    /// </summary>
    private void FailedToLoadFormat_4_Data_UseDefaults()
    {
        Timer timer = new Timer();
        m_playTimeData = timer.GetSaveDataObject();
    }

    /// <summary>
    /// A read failure is reported and the flag falls back to false.
    /// </summary>
    private void TryLoadFormat_6_Data(GGBinaryReader r)
    {
        try
        {
            m_levelComplete = r.Read<bool>();
        }
        catch (Exception e)
        {
            GuiManager.ErrorMessage(e, "Failed to load Format 6 data for current level. Using default values.");
            FailedToLoadFormat_6_Data_UseDefaults();
        }
    }
    private void FailedToLoadFormat_6_Data_UseDefaults()
    {
        m_levelComplete = false;
    }
}

/// <summary>
/// Per-level play statistics. Read accepts streams from format 1 through 4 and fills fields added
/// later with defaults.
/// </summary>
public class SaveData_LevelStats : IBinarySerialization, ISyncObject
{
	/// <summary>
	/// Format 3 dropped two fields from the end of the format 1 block, and format 4 appended
	/// m_timesExitedWithoutEnd.
	/// </summary>
	public const int Format = 4;
    public int m_timesWon;
    public int m_timesLost;
    public int m_maxStarsAchieved;
    public int m_highScore;
    public float m_bestTime;
    public int m_timesWonSinceLastReward;
    public int m_numProgressRewardsCollected;
    public int m_timesExitedWithoutEnd;

    public SaveData_LevelStats() { }

	public SaveData_LevelStats( GGBinaryReader r ) { Read(r); }

    public SaveData_LevelStats( SyncData_LevelStats syncData ) { Import( syncData ); }

    /// <summary>
    /// Slots 0 to 7 follow the same field order as Write, and Import reads the same slots back.
    /// </summary>
    public GGSyncObject Export()
    {
        SyncData_LevelStats stats = new SyncData_LevelStats();

        stats.SetValue(0, m_timesWon);
        stats.SetValue(1, m_timesLost);
        stats.SetValue(2, m_maxStarsAchieved);
        stats.SetValue(3, m_highScore);
        stats.SetValue(4, m_bestTime);
        stats.SetValue(5, m_timesWonSinceLastReward);
        stats.SetValue(6, m_numProgressRewardsCollected);
        stats.SetValue(7, m_timesExitedWithoutEnd);

        return stats;
    }

    public void Import(GGSyncObject syncData)
    {
        m_timesWon = syncData.GetInt(0);
        m_timesLost = syncData.GetInt(1);
        m_maxStarsAchieved = syncData.GetInt(2);
        m_highScore = syncData.GetInt(3);
        m_bestTime = syncData.GetFloat(4);
        m_timesWonSinceLastReward = syncData.GetInt(5);
        m_numProgressRewardsCollected = syncData.GetInt(6);
        m_timesExitedWithoutEnd = syncData.GetInt(7);
    }

    public void Write( GGBinaryWriter w )
	{
		w.Write(Format);
		w.Write(m_timesWon);
		w.Write(m_timesLost);
		w.Write(m_maxStarsAchieved);
        w.Write(m_highScore);
        w.Write(m_bestTime);
        w.Write(m_timesWonSinceLastReward);
        w.Write(m_numProgressRewardsCollected);
        w.Write(m_timesExitedWithoutEnd);
    }

	public void Read( GGBinaryReader r )
	{
        int format = r.Read<int>();
        if(format >= 1)
        {
		    m_timesWon = r.Read<int>();
		    m_timesLost = r.Read<int>();
		    m_maxStarsAchieved = r.Read<int>();
            m_highScore = r.Read<int>();
            m_bestTime = r.Read<float>();
            // Streams of format 1 or 2 carry a string list and an int between m_bestTime and the
            // format 2 counters. These are read and discarded so that the later reads line up.
            if (format < 3) // stopped being used
            { // unused m_uuid_ActiveHelpers, unused m_numPerfectChains
                r.ReadList<string>(); r.Read<int>(); 
            }
        }
        if(format >= 2)
        {
            m_timesWonSinceLastReward = r.Read<int>();
            m_numProgressRewardsCollected = r.Read<int>();
        }
        if(format >= 4)
        {
            m_timesExitedWithoutEnd = r.Read<int>();
        }
        else
        {
            // Streams older than format 4 start this counter at 1 rather than the type default of
            // 0.
            m_timesExitedWithoutEnd = 1;
        }

	}

    /// <summary>
    /// Produces "name: value" pairs for all eight fields, joined by commas, using sixteen format
    /// arguments.
    /// </summary>
    public override string ToString()
    {
        return string.Format("{0}: {1}, {2}: {3}, {4}: {5}, {6}: {7}, {8}: {9}, {10}: {11}, {12}: {13}, {14}: {15}"
            , "m_timesWon", m_timesWon
            , "m_timesLost", m_timesLost
            , "m_maxStarsAchieved", m_maxStarsAchieved
            , "m_highScore", m_highScore
            , "m_bestTime", m_bestTime
            , "m_timesWonSinceLastReward", m_timesWonSinceLastReward
            , "m_numProgressRewardsCollected", m_numProgressRewardsCollected
            , "m_timesExitedWithoutEnd", m_timesExitedWithoutEnd );
    }
}

/// <summary>
/// Holds one version number. Binary Read skips a leading format number and takes the next int only
/// when that number is 5 or more, the same layout SaveData_Level uses for m_mapVersion.
/// </summary>
public class SaveData_LevelVersion : IBinarySerialization, ISyncObject
{
	public int version;

    public GGSyncObject Export()
    {
        GGSyncObject data = new GGSyncObject();
        data.SetValue(0, version);
        return data;
    }

    public void Import(GGSyncObject syncData)
    {
        version = syncData.GetInt(0);
    }

    public void Write(GGBinaryWriter w)
	{
	}

	public void Read( GGBinaryReader r )
	{
        int format = r.Read<int>();
        if(format >= 5)
        {
            version = r.Read<int>();
        }
    }
}

/// <summary>
/// Loot bundle holding plain prefab names plus fully saved drawn objects. It keeps separate binary
/// and sync forms.
/// </summary>
public class SaveData_LootBundle : ISyncObject
{
    public const int Format = 2;

    public List<string> m_lootPrefabNames = null;
    public List<SaveData_DrawnObject> m_instanceLoot = null; // added in save/load format 2

    public SaveData_LootBundle() { }

	public SaveData_LootBundle( GGBinaryReader r ) { Read(r); }

    public SaveData_LootBundle( SyncData_LootBundle syncData) { Import(syncData); }

    /// <summary>
    /// Each list goes into its own slot only when it is non-null.
    /// </summary>
    public GGSyncObject Export()
    {
        GGSyncObject lootBundle = new GGSyncObject();
        if(m_lootPrefabNames != null)
        {
            lootBundle.SetValue(0, GGSyncUtils.SerializeList(m_lootPrefabNames));
        }
        if(m_instanceLoot != null)
        {
            lootBundle.SetValue(1, GGSyncUtils.SerializeSyncObjectList(m_instanceLoot));
        }
        return lootBundle;
    }

    public void Import(GGSyncObject syncData)
    {
        m_lootPrefabNames = GGSyncUtils.TryDeserializeList<string>(syncData, 0);
        List<SyncData_DrawnObject> instanceLoot = GGSyncUtils.TryDeserializeSyncObjectList<SyncData_DrawnObject>(syncData, 1);
        // A null result keeps m_instanceLoot null, so an absent loot slot stays distinguishable
        // from an empty list.
        if( instanceLoot != null)
        {
            m_instanceLoot = instanceLoot.Select(s => new SaveData_DrawnObject(s))?.ToList();
            if(m_instanceLoot == null)
            {
                m_instanceLoot = new List<SaveData_DrawnObject>();
            }
        }
        else
        {
            m_instanceLoot = null;
        }
    }

    public void Write( GGBinaryWriter w )
	{
		w.Write( Format );
        w.Write(m_lootPrefabNames);
        // A null instance list is written as count 0, so after Read it comes back as an empty list
        // rather than null.
        w.Write(m_instanceLoot != null ? m_instanceLoot.Count : 0);
        if (m_instanceLoot != null)
        foreach (SaveData_DrawnObject obj in m_instanceLoot)
        {
            obj.Write( w );
        }
    }

	/// <summary>
	/// Instance loot is always a list after Read: format 2 streams fill it from the stored count,
	/// and older streams get an empty one.
	/// </summary>
	public void Read( GGBinaryReader r )
	{
        int format = r.Read<int>();
        if( format >= 1 )
        {
            m_lootPrefabNames = r.ReadList<string>();
        }
        if (format >= 2 )
        {
            int cnt = r.Read<int>();
            m_instanceLoot = new List<SaveData_DrawnObject>();
            for (int i=0; i<cnt; ++i)
            {
                m_instanceLoot.Add( new SaveData_DrawnObject(r) );
            }
        }
        else
        {
            m_instanceLoot = new List<SaveData_DrawnObject>();
        }
    }
}

/// <summary>
/// World-map save holding a camera state and the id of the most recent level.
/// </summary>
public class SaveData_Map_World : IBinarySerialization, ISyncObject
{
    public const int Format = 1;

    public SaveData_Camera m_cameraData = null;
    public string m_mostRecentLevelID = null;

    public SaveData_Map_World() { }

	public SaveData_Map_World( GGBinaryReader r ) { Read(r); }

    public GGSyncObject Export()
    {
        SyncData_WorldMap worldMap = new SyncData_WorldMap();
        if (m_cameraData != null)
        {
            worldMap.SetValue(0, m_cameraData.Export());
        }
        // The level id slot is set even when the id is null, so Import always finds slot 1.
        worldMap.SetValue(1, m_mostRecentLevelID);
        return worldMap;
    }

    public void Import(GGSyncObject syncData)
    {
        SyncData_Camera cameraData;
        if (syncData.TryGetSyncObject(0, out cameraData))
        {
            m_cameraData = new SaveData_Camera(cameraData);
        }
        m_mostRecentLevelID = syncData.GetString(1);
    }

    /// <summary>
    /// The camera is dereferenced without a check, so it must be non-null before calling.
    /// </summary>
    public void Write( GGBinaryWriter w )
	{
		w.Write( Format );
        m_cameraData.Write(w);
        w.Write(m_mostRecentLevelID);
    }

	/// <summary>
	/// A format 0 stream leaves the camera and the level id null.
	/// </summary>
	public void Read( GGBinaryReader r )
	{
        int format = r.Read<int>();
        if (format >= 1)
        {
            m_cameraData = new SaveData_Camera(r);
            m_mostRecentLevelID = r.Read<string>();
        }
    }
}

/// <summary>
/// Per-monster save: home and current level ids, an optional carried object, remaining work
/// capacity and a name.
/// </summary>
public class SaveData_Monster : ISyncObject
{
	public const int Format = 2;

	public string m_homeLevelID = string.Empty;
	public string m_currentLevelID = string.Empty;
	public bool m_exists_carryObject = false;
	public SaveData_DrawnObject m_carryObject = null;
    public int m_workCapacityLeft = 0;

    public string m_name = string.Empty;

    /// <summary>
    /// True when the home id is not the empty string and equals the current id. Two empty ids
    /// therefore never count as at home.
    /// </summary>
    public bool IsAtHome
    {
        get { return m_homeLevelID != string.Empty && m_homeLevelID == m_currentLevelID; }
    }

    public SaveData_Monster() { }

	public SaveData_Monster( GGBinaryReader r ) { Read(r); }

    public SaveData_Monster(SyncData_Monster syncData) { Import(syncData); }

    /// <summary>
    /// Slot 2 is explicitly set to null when there is no carry object, so the slot exists either
    /// way. Import treats a null or empty slot 2 as no carry object.
    /// </summary>
    public GGSyncObject Export()
    {
        GGSyncObject data = new GGSyncObject();
        data.SetValue(0, m_homeLevelID);
        data.SetValue(1, m_currentLevelID);
        if (m_exists_carryObject && m_carryObject != null)
        {
            data.SetValue(2, m_carryObject.Export());
        }
        else
        {
            data.SetValue(2, null);
        }
        data.SetValue(3, m_workCapacityLeft);
        data.SetValue(4, m_name);
        return data;
    }

    public void Import(GGSyncObject syncData)
    {
        m_homeLevelID = syncData.GetString(0);
        m_currentLevelID = syncData.GetString(1);
        SyncData_DrawnObject carryObject;
        // Only a present, non-null, non-empty carry object sets the flag. Otherwise the flag and
        // the object keep their prior values, which are false and null on a fresh instance.
        if (syncData.TryGetSyncObject(2, out carryObject) && carryObject != null && !carryObject.IsEmpty())
        {
            m_exists_carryObject = true;
            m_carryObject = new SaveData_DrawnObject(carryObject);
        }
        m_workCapacityLeft = syncData.GetInt(3);
        m_name = syncData.GetString(4);
    }

    /// <summary>
    /// Sets both ids to the same non-empty value, which also makes IsAtHome true.
    /// </summary>
    public void SetHomeAndCurrentIDsToBaseCamp()
    {
        m_homeLevelID = "Level_Home";
        m_currentLevelID = "Level_Home";
    }

    public void Write( GGBinaryWriter w )
	{
		w.Write( Format );
		w.Write( m_homeLevelID );
		w.Write( m_currentLevelID );
        w.Write(m_exists_carryObject);
        // The carry object is written only when flagged, and Read uses the same flag to decide
        // whether to parse one. The flag and the object must agree before Write.
        if (m_exists_carryObject) { m_carryObject.Write(w); }
        w.Write(m_workCapacityLeft);
        w.Write(m_name);
	}

	public void Read( GGBinaryReader r )
	{
        int format = r.Read<int>();
        if (format >= 1)
        {
            m_homeLevelID = r.Read<string>();
            m_currentLevelID = r.Read<string>();
            m_exists_carryObject = r.Read<bool>();
            if (m_exists_carryObject) { m_carryObject = new SaveData_DrawnObject(r); }
            m_workCapacityLeft = r.Read<int>();
        }
        // Format 1 streams leave the name as the empty string.
        if (format >= 2)
        {
            m_name = r.Read<string>();
        }
	}

}

/// <summary>
/// Save data for a monster home: lists of sleeper and relaxer guids plus an optional sleep
/// appointment.
/// </summary>
public class SaveData_MonsterHome : ISyncObject
{
    public const int Format = 1;

    public List<ulong> m_sleeperGuids;
    public List<ulong> m_relaxerGuids;
    public bool m_existsSleepAppt;
    public SaveData_TimeStamp m_sleepTimeAppointment;

    public SaveData_MonsterHome() { }

    public SaveData_MonsterHome(GGBinaryReader r) { Read(r); }

    public SaveData_MonsterHome(SyncData_MonsterHome syncData) { Import(syncData); }

    /// <summary>
    /// Guids are stored as decimal strings; for example, 42 becomes "42", and Import parses them
    /// back with ulong.TryParse. Null or empty lists still produce an empty object in slots 0 and
    /// 1.
    /// </summary>
    public GGSyncObject Export()
    {
        GGSyncObject data = new GGSyncObject();
        
        if (m_sleeperGuids != null && m_sleeperGuids.Count > 0)
        {
            List<string> stringList = new List<string>();
            foreach (ulong guid in m_sleeperGuids)
            {
                stringList.Add(guid.ToString());
            }
            GGSyncObject stringListSyncObj = GGSyncUtils.SerializeList(stringList);
            data.SetValue(0, stringListSyncObj);
        }
        else
        {
            data.SetValue(0, new GGSyncObject());
        }

        if (m_relaxerGuids != null && m_relaxerGuids.Count > 0)
        {
            List<string> stringList = new List<string>();
            foreach (ulong guid in m_relaxerGuids)
            {
                stringList.Add(guid.ToString());
            }
            {
                GGSyncObject stringListSyncObj = GGSyncUtils.SerializeList(stringList);
                data.SetValue(1, stringListSyncObj);
            }
        }
        else
        {
            data.SetValue(1, new GGSyncObject());
        }

        // Slot 2 is written only when an appointment exists, and Import sets m_existsSleepAppt
        // from whether slot 2 is present.
        if (m_existsSleepAppt && m_sleepTimeAppointment != null)
        {
            data.SetValue(2, m_sleepTimeAppointment.Export());
        }

        return data;
    }

    public void Import(GGSyncObject syncData)
    {
        List<string> tempStringList = GGSyncUtils.TryDeserializeList<string>(syncData, 0);
        m_sleeperGuids = new List<ulong>();
        // Strings that fail to parse are logged and skipped, so the imported list can be shorter
        // than the exported one.
        foreach (string strKey in tempStringList)
        {
            ulong guid;
            if (ulong.TryParse(strKey, out guid))
            {
                m_sleeperGuids.Add(guid);
            }
            else
            {
                Debug.LogError("Failed to import sleeper guid: " + strKey);
            }
        }
        tempStringList = GGSyncUtils.TryDeserializeList<string>(syncData, 1);
        m_relaxerGuids = new List<ulong>();
        foreach (string strKey in tempStringList)
        {
            ulong guid;
            if (ulong.TryParse(strKey, out guid))
            {
                m_relaxerGuids.Add(guid);
            }
            else
            {
                Debug.LogError("Failed to import relaxer guid: " + strKey);
            }
        }
        SyncData_TimeStamp sleepTimeAppt;
        m_existsSleepAppt = syncData.TryGetSyncObject(2, out sleepTimeAppt);
        if (m_existsSleepAppt)
        {
            m_sleepTimeAppointment = new SaveData_TimeStamp(sleepTimeAppt);
        }
    }


    /// <summary>
    /// Null guid lists are written as count 0, so Read returns empty lists rather than null. The
    /// appointment is dereferenced whenever its flag is true.
    /// </summary>
    public void Write(GGBinaryWriter w)
    {
        w.Write(Format);
        int sleeperCount = m_sleeperGuids != null ? m_sleeperGuids.Count : 0;
        w.Write(sleeperCount);
        {
            if(m_sleeperGuids != null)
            {
                foreach (ulong guid in m_sleeperGuids)
                {
                    w.Write(guid);
                }
            }
        }
        int relaxerCount = m_relaxerGuids != null ? m_relaxerGuids.Count : 0;
        w.Write(relaxerCount);
        if(m_relaxerGuids != null)
        {
            foreach (ulong guid in m_relaxerGuids)
            {
                w.Write(guid);
            }
        }
        w.Write(m_existsSleepAppt);
        if (m_existsSleepAppt)
        {
            m_sleepTimeAppointment.Write(w);
        }
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        // Counts come before their guids, so each loop reads exactly the number of ulongs Write
        // emitted.
        if (format >= 1)
        {
            m_sleeperGuids = new List<ulong>();
            int sleeperCount = r.Read<int>();
            for (int i = 0; i < sleeperCount; ++i)
            {
                m_sleeperGuids.Add(r.Read<ulong>() );
            }
            m_relaxerGuids = new List<ulong>();
            int relaxerCount = r.Read<int>();
            for (int i = 0; i < relaxerCount; ++i)
            {
                m_relaxerGuids.Add(r.Read<ulong>());
            }
            m_existsSleepAppt = r.Read<bool>();
            if (m_existsSleepAppt)
            {
                m_sleepTimeAppointment = new SaveData_TimeStamp(r);
            } //else leaves as default value
        }
        else
        {
            // A format below 1 is reported and leaves every field unchanged.
            GuiManager.ErrorMessage("Unsupported save format (" + format + ") when loading: " + this.ToString());
        }
    }
}

/// <summary>
/// Records object definitions by prefab name as discovered, just discovered, or ever tapped.
/// GetSaveDataObject captures this from MatchObjectDefinition, and InitObjectDefStateFromSaveData
/// applies it back.
/// </summary>
public class SaveData_ObjectDefState : IBinarySerialization, ISyncObject
{
	public const int Format = 2;

    // Keep a list of "discovered" prefabNames -- will be applied on top of ObjectDefs loaded from its game data resource file
    public List<string> m_discoveredItems = new List<string>();
    public List<string> m_justDiscoveredItems = new List<string>();
    public List<string> m_everTappedForTapArrows = new List<string>();

    /// <summary>
    /// Base name for three related file names: the main file, a _TEMP variant and a _BACKUP
    /// variant, each ending in .txt.
    /// </summary>
    private const string k_saveFileName = "_ObjectDefState";
	public static string SaveFileName { get { return k_saveFileName + ".txt"; } }
	public static string TempSaveFileName { get { return k_saveFileName + "_TEMP.txt"; } }
	public static string BackupSaveFileName { get { return k_saveFileName + "_BACKUP.txt"; } }

    public SaveData_ObjectDefState() { }

	public SaveData_ObjectDefState( GGBinaryReader r ) { Read(r); }

    public SaveData_ObjectDefState( SyncData_ObjectDefState syncData ) { Import( syncData );  }

    /// <summary>
    /// Each list is stored as a sync object keyed by list index, so item 0 goes under key 0, item 1
    /// under key 1, and order is kept through the keys.
    /// </summary>
    public GGSyncObject Export()
    {
        SyncData_ObjectDefState objDefSaveData = new SyncData_ObjectDefState();
        if(m_discoveredItems != null)
        {
            GGSyncObject discoveredItems = new GGSyncObject();
            for (int i = 0; i < m_discoveredItems.Count; ++i)
            {
                discoveredItems.SetValue(i, m_discoveredItems[i]);
            }
            objDefSaveData.SetValue(0, discoveredItems);
        }

        if (m_justDiscoveredItems != null)
        {
            GGSyncObject justDiscoveredItems = new GGSyncObject();
            for (int i = 0; i < m_justDiscoveredItems.Count; ++i)
            {
                justDiscoveredItems.SetValue(i, m_justDiscoveredItems[i]);
            }
            objDefSaveData.SetValue(1, justDiscoveredItems);
        }

        if (m_everTappedForTapArrows != null)
        {
            GGSyncObject everTappedForArrows = new GGSyncObject();
            for (int i = 0; i < m_everTappedForTapArrows.Count; ++i)
            {
                everTappedForArrows.SetValue(i, m_everTappedForTapArrows[i]);
            }
            objDefSaveData.SetValue(2, everTappedForArrows);
        }

        return objDefSaveData;
    }

    public void Import(GGSyncObject syncData)
    {
        GGSyncObject discoveredData;
        if (syncData.TryGetSyncObject(0, out discoveredData))
        {
            // A missing slot keeps the list as it was, which for a fresh instance is the empty
            // list from the field initializer.
            m_discoveredItems = discoveredData.GetStrings();
        }
        GGSyncObject justDiscoveredData;
        if (syncData.TryGetSyncObject(1, out justDiscoveredData))
        {
            m_justDiscoveredItems = justDiscoveredData.GetStrings();
        }
        GGSyncObject everTappedForArrowsData;
        if (syncData.TryGetSyncObject(2, out everTappedForArrowsData))
        {
            m_everTappedForTapArrows = everTappedForArrowsData.GetStrings();
        }
    }

    public void Write( GGBinaryWriter w )
	{
		w.Write( Format );
		w.Write( m_discoveredItems );
        w.Write( m_justDiscoveredItems );
        w.Write(m_everTappedForTapArrows);
    }

	public void Read( GGBinaryReader r )
	{
        int format = r.Read<int>();
        if( format >= 1 )
        {
            m_discoveredItems = r.ReadList<string>();
            m_justDiscoveredItems = r.ReadList<string>();
        }
        // Format 1 streams keep the empty tap list from the initializer.
        if(format >= 2)
        {
            m_everTappedForTapArrows = r.ReadList<string>() ;
        }

	}

	/// <summary>
	/// Builds a snapshot from the live definitions. Discovered items go to one list and
	/// JustDiscoveredAndUnlockable items to the other; any other state is not recorded. The tap
	/// list is assigned by reference, so the snapshot and
	/// MatchObjectDefinition.TapArrow_EverTappedList are the same list object.
	/// </summary>
	public static SaveData_ObjectDefState GetSaveDataObject()
	{
		SaveData_ObjectDefState saveData = new SaveData_ObjectDefState();
		foreach( MatchObjectDefinition def in MatchObjectDefinition.Definitions.Values )
		{
			if(def.m_discoveryState == DiscoveryItemStateID.Discovered)
			{
				saveData.m_discoveredItems.Add( def.PrefabName );
			}
			else if (def.m_discoveryState == DiscoveryItemStateID.JustDiscoveredAndUnlockable)
			{
				saveData.m_justDiscoveredItems.Add( def.PrefabName );
			}
		}
		saveData.m_everTappedForTapArrows = MatchObjectDefinition.TapArrow_EverTappedList;
		return saveData;
	}

    /// <summary>
    /// Applies saved states only to names that still have a definition; unknown names are skipped.
    /// Definitions not named in a list keep their current state, so this only sets states and never
    /// clears them.
    /// </summary>
    public void InitObjectDefStateFromSaveData()
    {
        foreach (string item in m_discoveredItems)
        {
            if (MatchObjectDefinition.Definitions.ContainsKey(item))
            {
                MatchObjectDefinition def = MatchObjectDefinition.Definitions[item];
                def.m_discoveryState = DiscoveryItemStateID.Discovered;
            }
        }
        foreach (string item in m_justDiscoveredItems)
        {
            if (MatchObjectDefinition.Definitions.ContainsKey(item))
            {
                MatchObjectDefinition def = MatchObjectDefinition.Definitions[item];
                def.m_discoveryState = DiscoveryItemStateID.JustDiscoveredAndUnlockable;
                // Each just-discovered item is also queued on the discoveries menu list.
                Menu_ItemsDiscovered.AddToNewDiscoveryList(def);
            }
        }
        // The global tap list is emptied before it is refilled, so afterwards it holds only names
        // from this save that match a definition.
        if(MatchObjectDefinition.TapArrow_EverTappedList.Count > 0)
        {
            MatchObjectDefinition.TapArrow_EverTappedList.Clear();
        }
        foreach (string item in m_everTappedForTapArrows)
        {
            if (MatchObjectDefinition.Definitions.ContainsKey(item))
            {
                MatchObjectDefinition.Definitions[item].EverTapped = true;
                MatchObjectDefinition.TapArrow_EverTappedList.Add(item);
            }
        }
    }
}

/// <summary>
/// Holds a single label string, stored in slot 0 of the sync form and after the format number in
/// the binary form.
/// </summary>
public class SaveData_ObjectLabelComponent : ISyncObject
{
    public const int Format = 1;

    public string m_labelText = null;

    public SaveData_ObjectLabelComponent()
    {

    }

    public SaveData_ObjectLabelComponent(GGBinaryReader r) { Read(r); }

    public SaveData_ObjectLabelComponent(SyncData_ObjectLabelComponent syncData) { Import(syncData); }

    public GGSyncObject Export()
    {
        GGSyncObject LabelComponent = new GGSyncObject();
        LabelComponent.SetValue(0, m_labelText);
        return LabelComponent;
    }

    public void Import(GGSyncObject syncData)
    {
        m_labelText = syncData.GetString(0);
    }

    public void Write(GGBinaryWriter w)
    {
        w.Write(Format);
        w.Write(m_labelText);
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        // A format 0 stream leaves the label null.
        if (format >= 1)
        {
            m_labelText = r.Read<string>();
        }
    }

}
