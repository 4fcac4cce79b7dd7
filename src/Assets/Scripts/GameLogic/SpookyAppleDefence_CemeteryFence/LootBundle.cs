using System.Collections.Generic;

// The loot an object holds (a chest, a loot orb, a level reward): prefab names to create, and saved object instances
// to restore, dropped one by one when the holder is tapped. Saved as SaveData_LootBundle.
public class LootBundle
{
    public readonly List<string> PrefabLoot = new List<string>();
    public readonly List<SaveData_DrawnObject> InstanceLoot = new List<SaveData_DrawnObject>();
    public bool IsLevelReward;

    public LootBundle() { }

    public LootBundle(SaveData_LootBundle data)
    {
        if (data == null) return;
        if (data.m_lootPrefabNames != null) PrefabLoot.AddRange(data.m_lootPrefabNames);
        if (data.m_instanceLoot != null) InstanceLoot.AddRange(data.m_instanceLoot);
    }

    public int Count { get { return PrefabLoot.Count + InstanceLoot.Count; } }
    public bool HasLoot { get { return Count > 0; } }
    public bool HasPrefabLoot { get { return PrefabLoot.Count > 0; } }

    public void Clear()
    {
        PrefabLoot.Clear();
        InstanceLoot.Clear();
    }

    public void AddLoot(string prefabName)
    {
        if (!string.IsNullOrEmpty(prefabName)) PrefabLoot.Add(prefabName);
    }

    public void AddLoot(SaveData_DrawnObject instance)
    {
        if (instance != null) InstanceLoot.Add(instance);
    }

    public void AddLoot(LootTable table, int count)
    {
        if (table == null) return;
        for (int i = 0; i < count; i++) AddLoot(table.DropPrefab());
    }

    public void AddLoot(LootListDefinition list)
    {
        if (list == null) return;
        foreach (ItemAmountPair pair in list.Items)
            for (int i = 0; i < pair.Count; i++) AddLoot(pair.ItemID);
    }

    public string GetPrefabAtIndex(int index)
    {
        if (index >= 0 && index < PrefabLoot.Count) return PrefabLoot[index];
        int instanceIndex = index - PrefabLoot.Count;
        if (instanceIndex >= 0 && instanceIndex < InstanceLoot.Count) return InstanceLoot[instanceIndex].m_prefabName;
        return string.Empty;
    }

    // Name of the next thing to drop: saved instances first, then prefabs, in the order they were added.
    string PeekNext()
    {
        if (InstanceLoot.Count > 0) return InstanceLoot[0].m_prefabName;
        return PrefabLoot.Count > 0 ? PrefabLoot[0] : null;
    }

    // Creates the next prefab loot (the caller places it) and takes it out of the bundle.
    public DrawnObject DropPrefabLoot()
    {
        if (PrefabLoot.Count == 0) return null;
        string prefab = PrefabLoot[0];
        PrefabLoot.RemoveAt(0);
        return DrawnObject.Create(prefab);
    }

    // Creates the next loot unless the board has no room for it; null (and the loot kept) when full.
    public DrawnObject TryDrop_CheckFreeCells()
    {
        string next = PeekNext();
        if (next == null) return null;
        if (Board.Instance != null && Board.Instance.BoardTooFullFor(next)) return null;
        if (InstanceLoot.Count > 0)
        {
            SaveData_DrawnObject instance = InstanceLoot[0];
            InstanceLoot.RemoveAt(0);
            return DrawnObject.LoadFromSave_Entity(instance, false) ?? DrawnObject.Create(instance.m_prefabName);
        }
        return DropPrefabLoot();
    }

    public SaveData_LootBundle GetSaveDataObject()
    {
        return new SaveData_LootBundle
        {
            m_lootPrefabNames = new List<string>(PrefabLoot),
            m_instanceLoot = new List<SaveData_DrawnObject>(InstanceLoot),
        };
    }
}
