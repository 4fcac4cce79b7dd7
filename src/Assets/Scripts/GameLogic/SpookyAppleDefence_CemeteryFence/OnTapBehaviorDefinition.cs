using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

// What tapping an object does, from the "Tap: ..." columns of the object definitions sheet: loot it creates (in orbs
// or loose), bonus loot, a sound, particles, a custom function of Component_OnTapBehavior, and whether it dies.
public class OnTapBehaviorDefinition
{
    public LootTable CreateOnTap;
    public RangeI CreationCount_Range = new RangeI(1, 1);
    public bool UseLootOrb;
    public AudioClip AudioClip;
    public GameObject OnTapParticles;
    public MethodInfo Event_CustomTapFunction;
    public LootTable BonusLoot;
    public RangeI BonusLootCount_Range = new RangeI(1, 1);
    public LootTable BonusLoot_2;
    public float BonusLoot_2_Chance;
    public RangeI BonusLoot_2_CountRange = new RangeI(1, 1);
    public LootListDefinition BonusLootList;
    public bool DieOnTap;

    // Every object this tap can create: its loot, bonus loot and bonus loot list, each once.
    public List<string> ScrapePrefabNames()
    {
        var names = new List<string>();
        foreach (LootTable table in new[] { CreateOnTap, BonusLoot, BonusLoot_2 })
            if (table != null) names.AddRange(table.GetAllLoots());
        if (BonusLootList != null) names.AddRange(BonusLootList.Items.Select(pair => pair.ItemID));
        return names.Distinct().ToList();
    }

    // The tap behavior of a definitions row, or null where the row gives the object none.
    public static OnTapBehaviorDefinition FromRow(ExcelRow row)
    {
        if (!row["Tap: Create Loot"].HasValue && !row["Tap: Custom Function"].HasValue && !row["Tap: Bonus Loot"].HasValue
            && !row["Tap: Bonus Loot List"].HasValue && !row["Tap: Sound"].HasValue && !row["Tap: Die On Tap"].HasValue)
            return null;

        var def = new OnTapBehaviorDefinition();
        def.CreateOnTap = Globals.TryGetLoot(row["Tap: Create Loot"].String());
        if (row["Tap: Create Count"].HasValue) def.CreationCount_Range = row["Tap: Create Count"];
        def.UseLootOrb = row["Tap: Use Loot Orb"];
        if (row["Tap: Sound"].HasValue) def.AudioClip = Resources.Load<AudioClip>(row["Tap: Sound"].String());
        if (row["Tap: Particles"].HasValue) def.OnTapParticles = PrefabDB.GetPrefab(row["Tap: Particles"].String());
        if (row["Tap: Custom Function"].HasValue)
        {
            string name = row["Tap: Custom Function"].String();
            def.Event_CustomTapFunction = typeof(Component_OnTapBehavior).GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
            if (def.Event_CustomTapFunction == null)
                UnityEngine.Debug.LogError("OnTapBehaviorDefinition: Component_OnTapBehavior has no method " + name);
        }
        def.BonusLoot = Globals.TryGetLoot(row["Tap: Bonus Loot"].String());
        if (row["Tap: Bonus Loot Count"].HasValue) def.BonusLootCount_Range = row["Tap: Bonus Loot Count"];
        def.BonusLoot_2 = Globals.TryGetLoot(row["Tap: Bonus Loot 2"].String());
        def.BonusLoot_2_Chance = row["Tap: Bonus Loot 2 Chance"];
        if (row["Tap: Bonus Loot 2 Count"].HasValue) def.BonusLoot_2_CountRange = row["Tap: Bonus Loot 2 Count"];
        def.BonusLootList = LootListDefinition.Get(row["Tap: Bonus Loot List"].String());
        def.DieOnTap = row["Tap: Die On Tap"];
        return def;
    }
}
