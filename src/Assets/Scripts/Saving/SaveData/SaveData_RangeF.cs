/*
 * Stores a float range as a min and a max, and converts it to and from a sync object (keys 0 and
 * 1) and a binary stream that begins with the format number.
 */
using BrataRen.MergeDragons;



public class SaveData_RangeF : ISyncObject
{
    public float m_min;
    public float m_max;

    #region save/load stuff

    public SaveData_RangeF() { }
    public SaveData_RangeF(GGBinaryReader r) { Read(r); }

    public const int Format = 1;

    public SaveData_RangeF(SyncData_RangeF syncData)
    {
        Import(syncData);
    }

    public GGSyncObject Export()
    {
        var syncData = new GGSyncObject();
        syncData.SetValue(0, m_min);
        syncData.SetValue(1, m_max);
        return syncData;
    }
    

    public void Import(GGSyncObject syncData)
    {
        m_min = syncData.GetFloat(0);
        m_max = syncData.GetFloat(1);
    }
    #endregion

    #region Binary Serialization

    public void Write(GGBinaryWriter w)
    {
        // changelog:
        // format 1: initial.
        w.Write(Format);

        w.Write(m_min);
        w.Write(m_max);
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        // A format below 1 only reports an error and leaves m_min and m_max at their previous
        // values, which are zero for a new instance.
        if (format >= 1)
        {
            m_min = r.Read<float>();
            m_max = r.Read<float>();
        }
        else
        {
            GuiManager.ErrorMessage("Unsupported save format (" + format + ") when loading: " + this);
        }
    }

    #endregion
}
