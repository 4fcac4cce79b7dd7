// One line of a loot table: an object (prefab name) or a sub-table, and the chance (0..1) that it drops when its turn comes.
public class LootTablePair
{
    public string m_objectDefinitionID;
    public LootTable m_subLootTable;
    public float m_dropChance;

    public LootTablePair(string objectDefinitionID, LootTable subLootTable, float dropChance)
    {
        m_objectDefinitionID = objectDefinitionID;
        m_subLootTable = subLootTable;
        m_dropChance = dropChance;
    }

    // The drop chance with the loot A/B test's multiplier applied (1 when no test runs).
    public float DropChanceModifiedByABTest
    {
        get { return UnityEngine.Mathf.Clamp01(m_dropChance * LootTable.ABTestDropChanceMultiplier); }
    }
}
