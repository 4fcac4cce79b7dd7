using System.Collections.Generic;
using BrataRen.MergeDragons;

// A level board: the state of each cell (column by column) and its fog map.
public class SaveData_Board : ISyncObject
{
    public List<SaveData_Cell> m_cellsData = new List<SaveData_Cell>();
    public SaveData_FogMap m_fogMapData = null;

    #region Save/Load stuff

    public SaveData_Board() { }
    public SaveData_Board(GGBinaryReader r) { Read(r); }
    public SaveData_Board(SyncData_Board syncData) { Import(syncData); }

    public const int Format = 1;

    public GGSyncObject Export()
    {
        var syncData = new SyncData_Board();
        syncData.SetValue((int)SyncData_Board.Keys.Cells, GGSyncUtils.SerializeSyncObjectList(m_cellsData ?? new List<SaveData_Cell>()));
        if (m_fogMapData != null)
        {
            syncData.SetValue((int)SyncData_Board.Keys.FogMap, m_fogMapData.Export());
        }
        return syncData;
    }

    public void Import(GGSyncObject syncData)
    {
        m_cellsData = new List<SaveData_Cell>();
        foreach (SyncData_Cell cell in GGSyncUtils.TryDeserializeSyncObjectList<SyncData_Cell>(syncData, (int)SyncData_Board.Keys.Cells) ?? new List<SyncData_Cell>())
        {
            m_cellsData.Add(new SaveData_Cell(cell));
        }
        SyncData_FogMap fogMap;
        if (syncData.TryGetSyncObject((int)SyncData_Board.Keys.FogMap, out fogMap))
        {
            m_fogMapData = new SaveData_FogMap(fogMap);
        }
    }

    #endregion

    #region Binary Serialization

    public void Write(GGBinaryWriter w)
    {
        // changelog:
        // format 1: initial.
        w.Write(Format);
        w.Write(m_cellsData.Count);
        foreach (SaveData_Cell cell in m_cellsData) { cell.Write(w); }
        w.Write(m_fogMapData != null);
        if (m_fogMapData != null) { m_fogMapData.Write(w); }
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        if (format >= 1)
        {
            int count = r.Read<int>();
            m_cellsData = new List<SaveData_Cell>(count);
            for (int i = 0; i < count; i++) { m_cellsData.Add(new SaveData_Cell(r)); }
            if (r.Read<bool>()) { m_fogMapData = new SaveData_FogMap(r); }
        }
        else
        {
            GuiManager.ErrorMessage("Unsupported save format (" + format + ") when loading: " + this);
        }
    }

    #endregion
}
