using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Saving;

// Saved state of one board cell: its index and, when the cell holds death, the death layer's state.
public class SaveData_Cell : IBinarySerialization, ISyncObject
{
    public int m_xIndex;
    public int m_yIndex;

    public bool m_exists_deathComponent;
    public SaveData_DeathComponent m_deathSaveData;

    #region Save/Load stuff

    public const int Format = 1;

    public SaveData_Cell() { }
    public SaveData_Cell(GGBinaryReader r) { Read(r); }
    public SaveData_Cell(GGSyncObject syncData) { Import(syncData); }

    public GGSyncObject Export()
    {
        var syncData = new SyncData_Cell();
        syncData.SetValue((int)SyncData_Cell.Keys.XIndex, m_xIndex);
        syncData.SetValue((int)SyncData_Cell.Keys.YIndex, m_yIndex);
        if (m_exists_deathComponent && m_deathSaveData != null)
        {
            syncData.SetValue((int)SyncData_Cell.Keys.DeathComponent, m_deathSaveData.Export());
        }
        return syncData;
    }

    public void Import(GGSyncObject syncData)
    {
        m_xIndex = syncData.GetInt((int)SyncData_Cell.Keys.XIndex);
        m_yIndex = syncData.GetInt((int)SyncData_Cell.Keys.YIndex);

        SyncData_DeathComponent deathData;
        m_exists_deathComponent = syncData.TryGetSyncObject((int)SyncData_Cell.Keys.DeathComponent, out deathData);
        m_deathSaveData = m_exists_deathComponent ? new SaveData_DeathComponent(deathData) : null;
    }

    #endregion

    #region Binary Serialization

    public void Write(GGBinaryWriter w)
    {
        w.Write(Format);
        w.Write(m_xIndex);
        w.Write(m_yIndex);

        bool hasDeath = m_exists_deathComponent && m_deathSaveData != null;
        w.Write(hasDeath);
        if (hasDeath)
        {
            m_deathSaveData.Write(w);
        }
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        if (format >= 1)
        {
            m_xIndex = r.Read<int>();
            m_yIndex = r.Read<int>();

            m_exists_deathComponent = r.Read<bool>();
            m_deathSaveData = m_exists_deathComponent ? new SaveData_DeathComponent(r) : null;
        }
        else
        {
            GuiManager.ErrorMessage("Unsupported save format (" + format + ") when loading: " + this);
        }
    }

    #endregion
}
