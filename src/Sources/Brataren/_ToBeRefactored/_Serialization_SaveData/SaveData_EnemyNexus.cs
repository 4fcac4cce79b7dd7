/// <summary>
/// Stores an enemy nexus's prefab name and whether it has spawned, with a keyed sync form
/// (Export/Import) and a versioned binary form (Write/Read) that writes the version, the name and
/// the flag in that order.
/// </summary>
public class SaveData_EnemyNexus : BrataRen.MergeDragons.ISyncObject
{
    public const int Format = 1;
    public string m_enemyPrefabName;
    public bool m_spawned;

    public SaveData_EnemyNexus()
    {
    }

    public SaveData_EnemyNexus(GGBinaryReader r)
    {
        Read(r);
    }

    public SaveData_EnemyNexus(SyncData_EnemyNexus syncData)
    {
        Import(syncData);
    }

    public BrataRen.MergeDragons.GGSyncObject Export()
    {
        var syncObject = new BrataRen.MergeDragons.GGSyncObject();
        syncObject.SetValue((int)SyncData_EnemyNexus.SyncKey.EnemyPrefabName, m_enemyPrefabName);
        syncObject.SetValue((int)SyncData_EnemyNexus.SyncKey.Spawned, m_spawned);
        return syncObject;
    }

    public void Import(BrataRen.MergeDragons.GGSyncObject syncData)
    {
        m_enemyPrefabName = syncData.GetString((int)SyncData_EnemyNexus.SyncKey.EnemyPrefabName);
        m_spawned = syncData.GetBool((int)SyncData_EnemyNexus.SyncKey.Spawned);
    }

    public void Write(GGBinaryWriter w)
    {
        w.Write(Format);
        w.Write(m_enemyPrefabName);
        w.Write(m_spawned);
    }
    public void Read(GGBinaryReader r)
    {
        var format = r.Read<int>();
        // A record with a format below 1 consumes only the version and leaves both fields
        // unchanged. The reads below must stay in the same order as in Write.
        if (format >= 1)
        {
            m_enemyPrefabName = r.Read<string>();
            m_spawned = r.Read<bool>();
        }
    }
}
