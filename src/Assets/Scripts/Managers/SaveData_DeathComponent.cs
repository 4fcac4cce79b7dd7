using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Saving;

// Saved state of a cell's death layer (Component_FilledWithDeath): its current dead level and the
// dead level it started with (its full "hp", saved under SyncData_DeathComponent.Keys.HpMax).
public class SaveData_DeathComponent : IBinarySerialization, ISyncObject
{
    public int m_deadLevel;
    public int m_originalDeadLevel;

    #region Save/Load stuff

    public const int Format = 1;

    public SaveData_DeathComponent() { }
    public SaveData_DeathComponent(GGBinaryReader r) { Read(r); }
    public SaveData_DeathComponent(GGSyncObject syncData) { Import(syncData); }

    public GGSyncObject Export()
    {
        var syncData = new SyncData_DeathComponent();
        syncData.SetValue((int)SyncData_DeathComponent.Keys.DeadLevel, m_deadLevel);
        syncData.SetValue((int)SyncData_DeathComponent.Keys.HpMax, m_originalDeadLevel);
        return syncData;
    }

    public void Import(GGSyncObject syncData)
    {
        m_deadLevel = syncData.GetInt((int)SyncData_DeathComponent.Keys.DeadLevel);
        m_originalDeadLevel = syncData.ContainsKey((int)SyncData_DeathComponent.Keys.HpMax)
            ? syncData.GetInt((int)SyncData_DeathComponent.Keys.HpMax)
            : m_deadLevel;
    }

    #endregion

    #region Binary Serialization

    public void Write(GGBinaryWriter w)
    {
        // changelog:
        // format 1: initial.
        w.Write(Format);
        w.Write(m_deadLevel);
        w.Write(m_originalDeadLevel);
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        if (format >= 1)
        {
            m_deadLevel = r.Read<int>();
            m_originalDeadLevel = r.Read<int>();
        }
        else
        {
            GuiManager.ErrorMessage("Unsupported save format (" + format + ") when loading: " + this);
        }
    }

    #endregion
}
