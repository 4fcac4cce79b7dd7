using BrataRen.MergeDragons;

// One board cell's saved state: its place and, for a dead (or once dead) cell, its death state.
public class SaveData_Cell : ISyncObject
{
    public const int Format = 1;

    public int m_xIndex;
    public int m_yIndex;
    public bool m_exists_deathComponent;
    public SaveData_DeathComponent m_deathSaveData;

    public SaveData_Cell() { }
    public SaveData_Cell(GGBinaryReader r) { Read(r); }
    public SaveData_Cell(SyncData_Cell syncData) { Import(syncData); }

    #region Save/Load stuff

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
        SyncData_DeathComponent death;
        m_exists_deathComponent = syncData.TryGetSyncObject((int)SyncData_Cell.Keys.DeathComponent, out death) && death != null;
        m_deathSaveData = m_exists_deathComponent ? new SaveData_DeathComponent(death) : null;
    }

    #endregion

    #region Binary Serialization

    public void Write(GGBinaryWriter w)
    {
        // changelog:
        // format 1: initial.
        w.Write(Format);
        w.Write(m_xIndex);
        w.Write(m_yIndex);
        bool exists = m_exists_deathComponent && m_deathSaveData != null;
        w.Write(exists);
        if (exists) { m_deathSaveData.Write(w); }
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        if (format >= 1)
        {
            m_xIndex = r.Read<int>();
            m_yIndex = r.Read<int>();
            m_exists_deathComponent = r.Read<bool>();
            if (m_exists_deathComponent) { m_deathSaveData = new SaveData_DeathComponent(r); }
        }
        else
        {
            GuiManager.ErrorMessage("Unsupported save format (" + format + ") when loading: " + this);
        }
    }

    #endregion
}
