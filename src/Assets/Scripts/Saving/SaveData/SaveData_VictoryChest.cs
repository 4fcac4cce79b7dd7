/*
 * Saves a victory chest's prefab name, unlock start time and whether unlocking has begun. It uses
 * a sync object keyed 0 to 2 and a format-prefixed binary stream, and converts the saved form into
 * a VictoryChestVO for game use.
 */
using System;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using BrataRen.MergeDragons.Saving;

public class SaveData_VictoryChest : ISyncObject
{
    public const int Format = 1;

    #region Members

    public string m_chestPrefabName;
    public long m_timeUnlockStarted;
    public bool m_hasStartedUnlocking;

    #endregion

    #region Save/Load stuff
    public SaveData_VictoryChest() { }
    public SaveData_VictoryChest(GGBinaryReader r) { Read(r); }


    public SaveData_VictoryChest(SyncData_VictoryChest data)
    {
        Import(data);
    }

    public GGSyncObject Export()
    {
        var syncData = new SyncData_VictoryChest();

        syncData.SetValue(0, m_chestPrefabName);
        // The long start time goes into the sync object as a string, and Import reads it back with
        // GetLong.
        syncData.SetValue(1, m_timeUnlockStarted.ToString());
        syncData.SetValue(2, m_hasStartedUnlocking);

        return syncData;
    }

    public void Import(GGSyncObject syncData)
    {
        m_chestPrefabName = syncData.GetString(0);
        m_timeUnlockStarted = syncData.GetLong(1);
        m_hasStartedUnlocking = syncData.GetBool(2);
    }

    #endregion

    #region Binary Serialization

    public void Write(GGBinaryWriter w)
    {
        // changelog:
        // format 1: initial.
        w.Write(Format);

        w.Write(m_chestPrefabName);
        w.Write(m_timeUnlockStarted);
        w.Write(m_hasStartedUnlocking);
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        // A format below 1 leaves the fields untouched without reporting an error.
        if (format >= 1)
        {
            m_chestPrefabName = r.Read<string>();
            m_timeUnlockStarted = r.Read<long>();
            m_hasStartedUnlocking = r.Read<bool>();
        }
    }
    #endregion

    public VictoryChestVO ToVictoryChestVO()
    {
        var v = new VictoryChestVO();

        v.m_chestPrefabName = m_chestPrefabName;
        // The stored long is treated as a Windows file time in UTC, so it must be on the scale
        // that DateTime.ToFileTimeUtc produces.
        v.m_timeUnlockStarted = DateTime.FromFileTimeUtc(m_timeUnlockStarted);
        v.m_hasStartedUnlocking = m_hasStartedUnlocking;

        return v;
    }
}
