/*
 * Saves a timer's remaining and original durations plus an optional time range. The range is
 * nested: Export stores it as a child sync object under key 2. The binary form writes a presence
 * flag followed by the range's own format-prefixed block. m_exists_timeRange records whether the
 * range is present and drives both Write and Read.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Saving;



public class SaveData_Timer : ISyncObject
{
    public float m_timeLeft;
    public float m_originalTime;

    public bool m_exists_timeRange;
    public SaveData_RangeF m_timeRange;

    #region Save/Load stuff

    public SaveData_Timer() { }
    public SaveData_Timer(GGBinaryReader r) { Read(r); }

    public const int Format = 1;

    public SaveData_Timer(SyncData_Timer syncData)
    {
        Import(syncData);
    }

    public GGSyncObject Export()
    {
        var syncData = new GGSyncObject();
        syncData.SetValue(0, m_timeLeft);
        syncData.SetValue(1, m_originalTime);
        if (m_timeRange != null)
        {
            syncData.SetValue(2, m_timeRange.Export());
        }
        return syncData;
    }
    

    public void Import(GGSyncObject syncData)
    {
        m_timeLeft = syncData.GetFloat(0);
        m_originalTime = syncData.GetFloat(1);

        // Presence is taken from the key itself, so a sync object without key 2 marks the range
        // absent and leaves m_timeRange as it was.
        m_exists_timeRange = syncData.ContainsKey(2);

        if (m_exists_timeRange)
        {
            var syncRangeF = syncData.GetSyncObject<SyncData_RangeF>(2);
            m_timeRange = new SaveData_RangeF(syncRangeF);
        }
    }


    #endregion

    #region Binary Serialization

    public void Write(GGBinaryWriter w)
    {
        // changelog:
        // format 1: initial.
        w.Write(Format);

        w.Write(m_timeLeft);
        w.Write(m_originalTime);

        // we've added an extra bool to see if the optional members we've exist. this allows us to load the default constructor
        // if the saved data was null.
        w.Write(m_exists_timeRange);
        // Write relies on the flag rather than checking m_timeRange, so the flag must be true only
        // when a range is assigned.
        if (m_exists_timeRange)
        {
            m_timeRange.Write(w);
        }
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        if (format >= 1)
        {
            m_timeLeft = r.Read<float>();
            m_originalTime = r.Read<float>();

            m_exists_timeRange = r.Read<bool>();
            if (m_exists_timeRange)
            {
                m_timeRange = new SaveData_RangeF(r);
            }
        }
        else
        {
            GuiManager.ErrorMessage("Unsupported save format (" + format + ") when loading: " + this);
        }
    }
    #endregion
}
