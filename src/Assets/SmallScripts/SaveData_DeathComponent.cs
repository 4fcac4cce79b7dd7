using BrataRen.MergeDragons;

// A cell's death state: how dead it is, its hit points toward healing, and the points its revival gives.
// Sync keys: SyncData_DeathComponent.Keys.
public class SaveData_DeathComponent : ISyncObject
{
    public const int Format = 1;

    public int m_deadLevel;
    public float m_hpTarget;
    public float m_hpMax;
    public int m_revivalPoints;
    public float m_revivalMultiplier = 1f;

    public SaveData_DeathComponent() { }
    public SaveData_DeathComponent(GGBinaryReader r) { Read(r); }
    public SaveData_DeathComponent(SyncData_DeathComponent syncData) { Import(syncData); }

    #region Save/Load stuff

    public GGSyncObject Export()
    {
        var syncData = new SyncData_DeathComponent();
        syncData.SetValue((int)SyncData_DeathComponent.Keys.DeadLevel, m_deadLevel);
        syncData.SetValue((int)SyncData_DeathComponent.Keys.HpTarget, m_hpTarget);
        syncData.SetValue((int)SyncData_DeathComponent.Keys.HpMax, m_hpMax);
        syncData.SetValue((int)SyncData_DeathComponent.Keys.RevivalPoints, m_revivalPoints);
        syncData.SetValue((int)SyncData_DeathComponent.Keys.RevivalMultiplier, m_revivalMultiplier);
        return syncData;
    }

    public void Import(GGSyncObject syncData)
    {
        m_deadLevel = syncData.GetInt((int)SyncData_DeathComponent.Keys.DeadLevel);
        m_hpTarget = syncData.GetFloat((int)SyncData_DeathComponent.Keys.HpTarget);
        m_hpMax = syncData.GetFloat((int)SyncData_DeathComponent.Keys.HpMax);
        m_revivalPoints = syncData.GetInt((int)SyncData_DeathComponent.Keys.RevivalPoints);
        m_revivalMultiplier = syncData.ContainsKey((int)SyncData_DeathComponent.Keys.RevivalMultiplier)
            ? syncData.GetFloat((int)SyncData_DeathComponent.Keys.RevivalMultiplier) : 1f;
    }

    #endregion

    #region Binary Serialization

    public void Write(GGBinaryWriter w)
    {
        // changelog:
        // format 1: initial.
        w.Write(Format);
        w.Write(m_deadLevel);
        w.Write(m_hpTarget);
        w.Write(m_hpMax);
        w.Write(m_revivalPoints);
        w.Write(m_revivalMultiplier);
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        if (format >= 1)
        {
            m_deadLevel = r.Read<int>();
            m_hpTarget = r.Read<float>();
            m_hpMax = r.Read<float>();
            m_revivalPoints = r.Read<int>();
            m_revivalMultiplier = r.Read<float>();
        }
        else
        {
            GuiManager.ErrorMessage("Unsupported save format (" + format + ") when loading: " + this);
        }
    }

    #endregion
}
