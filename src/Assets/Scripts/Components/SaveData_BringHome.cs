using System.Collections.Generic;
using BrataRen.MergeDragons;

// The objects the player chose to take home from a level, waiting to be dropped in the camp (file "_BringHome").
public class SaveData_BringHome : IBinarySerialization, ISyncObject
{
    public const int Format = 1;

    public List<SaveData_DrawnObject> m_drawnObjectsData = new List<SaveData_DrawnObject>();

    public SaveData_BringHome() { }
    public SaveData_BringHome(GGBinaryReader r) { Read(r); }
    public SaveData_BringHome(GGSyncObject syncData) { Import(syncData); }

    #region Save/Load stuff

    public GGSyncObject Export()
    {
        var syncData = new GGSyncObject();
        syncData.SetValue(0, GGSyncUtils.SerializeSyncObjectList(m_drawnObjectsData ?? new List<SaveData_DrawnObject>()));
        return syncData;
    }

    public void Import(GGSyncObject syncData)
    {
        m_drawnObjectsData = new List<SaveData_DrawnObject>();
        foreach (SyncData_DrawnObject obj in GGSyncUtils.TryDeserializeSyncObjectList<SyncData_DrawnObject>(syncData, 0))
        {
            if (obj != null && !obj.IsEmpty())
            {
                m_drawnObjectsData.Add(new SaveData_DrawnObject(obj));
            }
        }
    }

    #endregion

    #region Binary Serialization

    public void Write(GGBinaryWriter w)
    {
        // changelog:
        // format 1: initial.
        w.Write(Format);
        w.Write(m_drawnObjectsData.Count);
        foreach (SaveData_DrawnObject obj in m_drawnObjectsData) { obj.Write(w); }
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        m_drawnObjectsData = new List<SaveData_DrawnObject>();
        if (format >= 1)
        {
            int count = r.Read<int>();
            for (int i = 0; i < count; i++) { m_drawnObjectsData.Add(new SaveData_DrawnObject(r)); }
        }
        else
        {
            GuiManager.ErrorMessage("Unsupported save format (" + format + ") when loading: " + this);
        }
    }

    #endregion
}
