using System.Collections.Generic;

// A fixed bundle of loot: every listed item drops, Count times (sheet "_Data_Loot Lists": columns "Loot List ID",
// "Item ID", "Count"; the rows of one list together).
public class LootListDefinition
{
    public const string k_DataResourceFileName = "_Data_Loot Lists";

    public static UberDictionary<string, LootListDefinition> PredefinedBundles = new UberDictionary<string, LootListDefinition>("PredefinedBundles", "LootListDefinition.cs");

    public readonly string ID;
    public readonly List<ItemAmountPair> Items = new List<ItemAmountPair>();

    public LootListDefinition(string id) { ID = id; }

    public static void LoadPredefinedBundles()
    {
        PredefinedBundles.Clear();
        var db = new ExcelTextDatabase(k_DataResourceFileName);
        foreach (ExcelRow row in db.Rows)
        {
            string id = row["Loot List ID"].String();
            string item = row["Item ID"].String();
            if (id.Length == 0 || item.Length == 0) continue;
            LootListDefinition list;
            if (!PredefinedBundles.TryGetValue(id, out list))
            {
                list = new LootListDefinition(id);
                PredefinedBundles.Add(id, list);
            }
            list.Items.Add(new ItemAmountPair(item, row["Count"].HasValue ? (int)row["Count"] : 1));
        }
    }

    public static LootListDefinition Get(string id)
    {
        LootListDefinition list;
        return !string.IsNullOrEmpty(id) && PredefinedBundles.TryGetValue(id, out list) ? list : null;
    }

    public List<ItemAmountPair> GetAllLootPairs() { return new List<ItemAmountPair>(Items); }
}
