using System.Collections.Generic;
using UnityEngine;

// A loot table of the sheet "_Data_Loot Tables" (columns "Loot Table ID", "Loot", "Chance"; rows of one table in order).
// Dropping walks the lines in order and rolls each line's chance; the first that hits drops (a sub-table drops from
// itself); when none hits, the last line drops. A name that is not a table but an object's prefab is a table of that
// object alone.
public class LootTable
{
    public const string k_DataResourceFileName = "_Data_Loot Tables";

    public static UberDictionary<string, LootTable> LootTables = new UberDictionary<string, LootTable>("LootTables", "LootTable.cs");
    public static float ABTestDropChanceMultiplier = 1f;

    public readonly string ID;
    public readonly List<LootTablePair> Items = new List<LootTablePair>();

    public LootTable(string id) { ID = id; }

    public static void LoadLootTables()
    {
        LootTables.Clear();
        var db = new ExcelTextDatabase(k_DataResourceFileName);
        var lines = new List<KeyValuePair<LootTable, ExcelRow>>();
        foreach (ExcelRow row in db.Rows)
        {
            string id = row["Loot Table ID"].String();
            if (id.Length == 0 || !row["Loot"].HasValue) continue;
            LootTable table;
            if (!LootTables.TryGetValue(id, out table))
            {
                table = new LootTable(id);
                LootTables.Add(id, table);
            }
            lines.Add(new KeyValuePair<LootTable, ExcelRow>(table, row));
        }
        // Second pass, so that a line may name a table defined further down.
        foreach (var line in lines)
        {
            string loot = line.Value["Loot"].String();
            float chance = line.Value["Chance"].HasValue ? (float)line.Value["Chance"] : 1f;
            LootTable sub;
            if (loot != line.Key.ID && LootTables.TryGetValue(loot, out sub))
                line.Key.Items.Add(new LootTablePair(null, sub, chance));
            else
                line.Key.Items.Add(new LootTablePair(loot, null, chance));
        }
    }

    public static LootTable GetLoot_CreateIfNecessary(string lootName)
    {
        if (string.IsNullOrEmpty(lootName)) return null;
        LootTable table;
        if (LootTables.TryGetValue(lootName, out table)) return table;
        table = new LootTable(lootName);
        table.Items.Add(new LootTablePair(lootName, null, 1f));
        LootTables.Add(lootName, table);
        return table;
    }

    public List<LootTablePair> GetAllLootPairs()
    {
        return new List<LootTablePair>(Items);
    }

    // Every object this table can drop (sub-tables expanded), each once.
    public List<string> GetAllLoots()
    {
        var result = new List<string>();
        CollectLoots(result, new HashSet<LootTable>());
        return result;
    }

    void CollectLoots(List<string> result, HashSet<LootTable> visited)
    {
        if (!visited.Add(this)) return;
        foreach (LootTablePair pair in Items)
        {
            if (pair.m_subLootTable != null) pair.m_subLootTable.CollectLoots(result, visited);
            else if (!string.IsNullOrEmpty(pair.m_objectDefinitionID) && !result.Contains(pair.m_objectDefinitionID)) result.Add(pair.m_objectDefinitionID);
        }
    }

    // What drops when no chance hits: the last line (its own default, for a sub-table).
    public string GetDefaultLootPrefab()
    {
        return GetDefaultLootPrefab(0);
    }

    string GetDefaultLootPrefab(int depth)
    {
        if (Items.Count == 0 || depth > 16) return string.Empty;
        LootTablePair last = Items[Items.Count - 1];
        return last.m_subLootTable != null ? last.m_subLootTable.GetDefaultLootPrefab(depth + 1) : last.m_objectDefinitionID;
    }

    public string DropPrefab()
    {
        return DropPrefab(0);
    }

    string DropPrefab(int depth)
    {
        if (Items.Count == 0 || depth > 16) return string.Empty;
        LootTablePair chosen = Items[Items.Count - 1];
        foreach (LootTablePair pair in Items)
        {
            if (Random.value < pair.DropChanceModifiedByABTest)
            {
                chosen = pair;
                break;
            }
        }
        return chosen.m_subLootTable != null ? chosen.m_subLootTable.DropPrefab(depth + 1) : chosen.m_objectDefinitionID;
    }

    // Drops one object near the owner (at a point within radius of it), swooping or jumping to a free cell.
    public DrawnObject TryDropWithinRadius(DrawnObject owner, float radius, bool swoop)
    {
        string prefab = DropPrefab();
        if (string.IsNullOrEmpty(prefab) || owner == null) return null;
        Vector2 point = owner.Position2D + Random.insideUnitCircle * radius;
        if (swoop) return DrawnObject.CreateAtPointAndSwoopToFreeCell(prefab, point);
        DrawnObject obj = DrawnObject.Create(prefab);
        if (obj == null) return null;
        obj.SetRootPosition(point.x, point.y, owner.Z);
        Globals.JumpDropToFreeMetaCell(obj);
        return obj;
    }

    // Creates one drop (the caller places it), or null when the board has no room for it.
    public DrawnObject TryDrop_CheckFreeCells(DrawnObject owner)
    {
        string prefab = DropPrefab();
        if (string.IsNullOrEmpty(prefab)) return null;
        if (Board.Instance != null && Board.Instance.BoardTooFullFor(prefab)) return null;
        return DrawnObject.Create(prefab);
    }

    public override string ToString() { return ID; }
}
