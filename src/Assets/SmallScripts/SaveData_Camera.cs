using BrataRen.MergeDragons;
using UnityEngine;

// Where a level's (or the world map's) camera looks and how far it is zoomed.
public class SaveData_Camera : ISyncObject
{
    public Vector3 m_position;
    public float m_orthographicSize;

    #region Save/Load stuff

    public SaveData_Camera() { }
    public SaveData_Camera(GGBinaryReader r) { Read(r); }
    public SaveData_Camera(SyncData_Camera syncData) { Import(syncData); }

    public const int Format = 1;

    public GGSyncObject Export()
    {
        var syncData = new SyncData_Camera();
        syncData.SetValue((int)SyncData_Camera.Keys.PositionX, m_position.x);
        syncData.SetValue((int)SyncData_Camera.Keys.PositionY, m_position.y);
        syncData.SetValue((int)SyncData_Camera.Keys.PositionZ, m_position.z);
        syncData.SetValue((int)SyncData_Camera.Keys.OrthographicSize, m_orthographicSize);
        return syncData;
    }

    public void Import(GGSyncObject syncData)
    {
        m_position = new Vector3(syncData.GetFloat((int)SyncData_Camera.Keys.PositionX),
                                 syncData.GetFloat((int)SyncData_Camera.Keys.PositionY),
                                 syncData.GetFloat((int)SyncData_Camera.Keys.PositionZ));
        m_orthographicSize = syncData.GetFloat((int)SyncData_Camera.Keys.OrthographicSize);
    }

    #endregion

    #region Binary Serialization

    public void Write(GGBinaryWriter w)
    {
        // changelog:
        // format 1: initial.
        w.Write(Format);
        w.Write(m_position);
        w.Write(m_orthographicSize);
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        if (format >= 1)
        {
            m_position = r.Read<Vector3>();
            m_orthographicSize = r.Read<float>();
        }
        else
        {
            GuiManager.ErrorMessage("Unsupported save format (" + format + ") when loading: " + this);
        }
    }

    #endregion
}
