/*
 * Persists a grid of FogGroupID values in one of two ways. Export/Import use nested sync objects
 * keyed by row and column index. Write/Read use a flattened list of enum names with two dimensions
 * in a binary stream, flattened row by row through GetStringListOfFogMapIDs and rebuilt by
 * CreateFogMapFromIDList. That rebuild gives every row the length of row 0. Both paths store enum
 * names as text, so a cell whose name no longer parses falls back to NONE in Import.
 */
using System.Collections.Generic;
using UnityEngine;
using BrataRen.MergeDragons;

public class SaveData_FogMap : ISyncObject
{
    public const int Format = 1;

    public FogGroupID[][] m_fogGroupIDMap;

    public SaveData_FogMap()
    {
    }

    public SaveData_FogMap(GGBinaryReader r)
    {
        Read(r);
    }

    public SaveData_FogMap(SyncData_FogMap syncData)
    {
        Import(syncData);
    }

    public GGSyncObject Export()
    {
        GGSyncObject saveDataFogMap = new GGSyncObject();

        // A null map produces a sync object with no FogMapIDs key, which Import treats as nothing
        // to load. A null row is skipped and leaves no entry under its index.
        if (m_fogGroupIDMap != null)
        {
            GGSyncObject dimension1 = new GGSyncObject();
            int dimenCount1 = m_fogGroupIDMap.Length;
            for(int idx1 = 0; idx1 < dimenCount1; ++idx1)
            {
                if (m_fogGroupIDMap[idx1] != null)
                {
                    int dimenCount2 = m_fogGroupIDMap[idx1].Length;
                    GGSyncObject dimension2 = new GGSyncObject();
                    for (int idx2 = 0; idx2 < dimenCount2; ++idx2)
                    {
                        dimension2.SetValue(idx2, m_fogGroupIDMap[idx1][idx2].ToString());
                    }
                    dimension1.SetValue(idx1, dimension2);
                }
            }
            saveDataFogMap.SetValue((int)SyncData_FogMap.Index.FogMapIDs, dimension1);
        }

        return saveDataFogMap;

    }

    public void Import(GGSyncObject syncData)
    {
        // When the key is absent, the current map is kept unchanged rather than cleared.
        if (!syncData.ContainsKey((int)SyncData_FogMap.Index.FogMapIDs)) { return; }

        var syncFogMapIDs = syncData.GetSyncObject((int)SyncData_FogMap.Index.FogMapIDs);

        m_fogGroupIDMap = new FogGroupID[syncFogMapIDs.GetCount()][];

        for (int i = 0; i < syncFogMapIDs.GetCount(); ++i)
        {
            GGSyncObject syncFogMapID = syncFogMapIDs.GetSyncObject(i);

            m_fogGroupIDMap[i] = new FogGroupID[syncFogMapID.GetCount()];

            for (int j = 0; j < syncFogMapID.GetCount(); ++j)
            {
                string fogGroupId = syncFogMapID.GetString(j);
                try
                {
                    FogGroupID id = (FogGroupID)System.Enum.Parse(typeof(FogGroupID), fogGroupId);
                    m_fogGroupIDMap[i][j] = id;
                }
                catch (System.Exception e)
                {
                    // An unparseable name is logged and replaced with NONE, so one bad cell does
                    // not stop the rest of the import.
                    GuiManager.ErrorMessage(e, "Failed to import FogGroupID[" + i + "][" + j + "] : " + fogGroupId);
                    m_fogGroupIDMap[i][j] = FogGroupID.NONE;
                }
            }
        }
    }

    public void Write(GGBinaryWriter w)
    {
        w.Write(Format);

        // The width is the row count and the height is the length of row 0. For example, 2 rows of
        // 3 cells write 2, 3 and a list of 6 names in row order. A null or empty map writes 0, 0
        // and an empty list, which Read turns into a zero-length array.
        int mapWidth = m_fogGroupIDMap != null ? m_fogGroupIDMap.Length : 0;
        int mapHeight = mapWidth > 0 ? m_fogGroupIDMap[0].Length : 0;
        w.Write(mapWidth);
        w.Write(mapHeight);
        List<string> fogIDs = mapWidth > 0 ? GetStringListOfFogMapIDs() : new List<string>();
        w.Write(fogIDs);
    }

    List<string> GetStringListOfFogMapIDs()
    {
        List<string> fogIDs = new List<string>();
        for (int y = 0; y < m_fogGroupIDMap.Length; y++)
        {
            for (int x = 0; x < m_fogGroupIDMap[y].Length; x++)
            {
                fogIDs.Add(m_fogGroupIDMap[y][x].ToString());
            }
        }
        return fogIDs;
    }

    private void CreateFogMapFromIDList(List<string> fogIDs, int mapWidth, int mapHeight)
    {
        // listIdx walks the flat list once, so the list must hold mapWidth × mapHeight names in
        // the order Write produced them.
        int listIdx = 0;
        m_fogGroupIDMap = new FogGroupID[mapWidth][];
        for (int y = 0; y < mapWidth; y++)
        {
            m_fogGroupIDMap[y] = new FogGroupID[mapHeight];
            for (int x = 0; x < mapHeight; x++)
            {
                string groupID = fogIDs[listIdx];
                m_fogGroupIDMap[y][x] = Globals.GetEnumValue<FogGroupID>(groupID);
                listIdx++;
            }
        }
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        if (format >= 1)
        {
            int mapWidth = r.Read<int>();
            int mapHeight = r.Read<int>();
            List<string> fogIDs = r.ReadList<string>();
            CreateFogMapFromIDList(fogIDs, mapWidth, mapHeight);
        }
    }
}
