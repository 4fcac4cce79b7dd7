/*
 * Saves one goal's progress and converts it between a sync object keyed by the plain integers 0 to
 * 3 and a versioned binary stream. Export and Import must use the same key numbers for each field.
 */
using UnityEngine;
using BrataRen.MergeDragons;

public class SaveData_Goal : ISyncObject
{
    public const int Format = 2;

    public string m_localID;
    public int m_timesDoneSoFar;
    public bool m_completed;
    public bool m_everViewed;        //progressbarに初めて表示されるまでfalse

    public SaveData_Goal()
    {
    }

    public SaveData_Goal(GGBinaryReader r)
    {
        Read(r);
    }

    public SaveData_Goal(SyncData_Goal syncData)
    {
        Import(syncData);
    }

    public GGSyncObject Export()
    {
        GGSyncObject syncObject = new GGSyncObject();

        syncObject.SetValue(0, m_localID);
        syncObject.SetValue(1, m_timesDoneSoFar);
        syncObject.SetValue(2, m_completed);
        syncObject.SetValue(3, m_everViewed);

        return syncObject;
    }

    public void Import(GGSyncObject syncData)
    {
        m_localID = syncData.GetString(0);
        m_timesDoneSoFar = syncData.GetInt(1);
        m_completed = syncData.GetBool(2);
        m_everViewed = syncData.GetBool(3);
    }

    public void Write(GGBinaryWriter w)
    {
        w.Write(Format);
        // The write order must match Read: id, count, completed flag, then the format-2 viewed
        // flag.
        w.Write(m_localID);
        w.Write(m_timesDoneSoFar);
        w.Write(m_completed);
        w.Write(m_everViewed);
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        if (format >= 1)
        {
            m_localID = r.Read<string>();
            m_timesDoneSoFar = r.Read<int>();
            m_completed = r.Read<bool>();
        }

        // A format-1 stream carries no viewed flag, so the flag is reset to false rather than left
        // at its earlier value.
        if (format >= 2)
        {
            m_everViewed = r.Read<bool>();
        }
        else
        {
            m_everViewed = false;
        }
    }
}
