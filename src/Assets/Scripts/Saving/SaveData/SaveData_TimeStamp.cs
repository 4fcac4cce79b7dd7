/*
 * Wraps a single unsigned 64-bit timestamp for saving, both as a sync object and as a binary
 * stream prefixed with the format number.
 */
using BrataRen.MergeDragons;



public class SaveData_TimeStamp : ISyncObject
{
    public ulong m_timestamp;

    #region save/load stuff

    public SaveData_TimeStamp() { }
    public SaveData_TimeStamp(GGBinaryReader r) { Read(r); }

    public const int Format = 1;

    public SaveData_TimeStamp(SyncData_TimeStamp syncData)
    {
        Import(syncData);
    }

    public GGSyncObject Export()
    {
        var syncData = new GGSyncObject();
        // The value is stored as a string under key 0, and Import reads it back with GetULong.
        syncData.SetValue(0, m_timestamp.ToString());
        return syncData;
    }
    

    public void Import(GGSyncObject syncData)
    {
        m_timestamp = syncData.GetULong(0);
    }

    #endregion

    #region Binary Serialization

    public void Write(GGBinaryWriter w)
    {
        // changelog:
        // format 1: initial.
        w.Write(Format);

        w.Write(m_timestamp);
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        // A format below 1 is ignored silently and leaves m_timestamp unchanged.
        if (format >= 1)
        {
            m_timestamp = r.Read<ulong>();
        }
    }
    #endregion
}
