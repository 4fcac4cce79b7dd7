using BrataRen.MergeDragons;

// The 30-day gem subscription: gems per day, days collected and left, and when it was bought, last collected
// and last updated (file times, UTC). Sync keys: SyncData_DailyPass.Keys.
public class SaveData_DailyPass : ISyncObject
{
    public int m_gemsPerDay;
    public int m_totalDaysStartedWith;
    public int m_daysCollected;
    public int m_daysLeftToCollect;
    public long m_creationTime;
    public long m_lastCollectedTime;
    public long m_lastUpdatedTime;

    #region Save/Load stuff

    public SaveData_DailyPass() { }
    public SaveData_DailyPass(GGBinaryReader r) { Read(r); }
    public SaveData_DailyPass(SyncData_DailyPass syncData) { Import(syncData); }

    public const int Format = 1;

    public GGSyncObject Export()
    {
        var syncData = new SyncData_DailyPass();
        syncData.SetValue((int)SyncData_DailyPass.Keys.GemsPerDay, m_gemsPerDay);
        syncData.SetValue((int)SyncData_DailyPass.Keys.TotalDaysStartedWith, m_totalDaysStartedWith);
        syncData.SetValue((int)SyncData_DailyPass.Keys.DaysCollected, m_daysCollected);
        syncData.SetValue((int)SyncData_DailyPass.Keys.DaysLeftToCollect, m_daysLeftToCollect);
        syncData.SetValue((int)SyncData_DailyPass.Keys.CreationTime, m_creationTime.ToString());
        syncData.SetValue((int)SyncData_DailyPass.Keys.LastCollectedTime, m_lastCollectedTime.ToString());
        syncData.SetValue((int)SyncData_DailyPass.Keys.LastUpdatedTime, m_lastUpdatedTime.ToString());
        return syncData;
    }

    public void Import(GGSyncObject syncData)
    {
        if (syncData.ContainsKey((int)SyncData_DailyPass.Keys.GemsPerDay)) m_gemsPerDay = syncData.GetInt((int)SyncData_DailyPass.Keys.GemsPerDay);
        if (syncData.ContainsKey((int)SyncData_DailyPass.Keys.TotalDaysStartedWith)) m_totalDaysStartedWith = syncData.GetInt((int)SyncData_DailyPass.Keys.TotalDaysStartedWith);
        if (syncData.ContainsKey((int)SyncData_DailyPass.Keys.DaysCollected)) m_daysCollected = syncData.GetInt((int)SyncData_DailyPass.Keys.DaysCollected);
        if (syncData.ContainsKey((int)SyncData_DailyPass.Keys.DaysLeftToCollect)) m_daysLeftToCollect = syncData.GetInt((int)SyncData_DailyPass.Keys.DaysLeftToCollect);
        if (syncData.ContainsKey((int)SyncData_DailyPass.Keys.CreationTime)) m_creationTime = syncData.GetLong((int)SyncData_DailyPass.Keys.CreationTime);
        if (syncData.ContainsKey((int)SyncData_DailyPass.Keys.LastCollectedTime)) m_lastCollectedTime = syncData.GetLong((int)SyncData_DailyPass.Keys.LastCollectedTime);
        if (syncData.ContainsKey((int)SyncData_DailyPass.Keys.LastUpdatedTime)) m_lastUpdatedTime = syncData.GetLong((int)SyncData_DailyPass.Keys.LastUpdatedTime);
    }

    #endregion

    #region Binary Serialization

    public void Write(GGBinaryWriter w)
    {
        // changelog:
        // format 1: initial.
        w.Write(Format);
        w.Write(m_gemsPerDay);
        w.Write(m_totalDaysStartedWith);
        w.Write(m_daysCollected);
        w.Write(m_daysLeftToCollect);
        w.Write(m_creationTime);
        w.Write(m_lastCollectedTime);
        w.Write(m_lastUpdatedTime);
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        if (format >= 1)
        {
            m_gemsPerDay = r.Read<int>();
            m_totalDaysStartedWith = r.Read<int>();
            m_daysCollected = r.Read<int>();
            m_daysLeftToCollect = r.Read<int>();
            m_creationTime = r.Read<long>();
            m_lastCollectedTime = r.Read<long>();
            m_lastUpdatedTime = r.Read<long>();
        }
        else
        {
            GuiManager.ErrorMessage("Unsupported save format (" + format + ") when loading: " + this);
        }
    }

    #endregion
}
