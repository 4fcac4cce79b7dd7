using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The items of the build menu ("_Data_Catalog - Build": "Prefab", "Currency", "Cost", "Stars to Unlock", "Order"),
/// in menu order.
/// </summary>
public class BuildMenu_ItemDefinition
{
    const string k_DataResourceFileName = "_Data_Catalog - Build";

    public static List<BuildMenu_ItemDefinition> Definitions = new List<BuildMenu_ItemDefinition>();

    public string PrefabName;
    public MatchObjectDefinition ObjectDef;
    public CurrencyID CurrencyType;
    public int Cost;
    public int StarsToUnlock;
    public int Order;

    public bool Locked { get { return LevelDataManager.TotalStarsEarned < StarsToUnlock; } }

    public BuildMenu_ItemDefinition(ExcelRow row)
    {
        PrefabName = row["Prefab"];
        ObjectDef = MatchObjectDefinition.Definitions[PrefabName];
        CurrencyType = row["Currency"].HasValue ? row["Currency"].Enum<CurrencyID>() : CurrencyID.Stone;
        Cost = row["Cost"];
        StarsToUnlock = row.HasColumn("Stars to Unlock") ? (int)row["Stars to Unlock"] : 0;
        Order = row.HasColumn("Order") ? (int)row["Order"] : Definitions.Count;
    }

    public static void Init_LoadDefinitions()
    {
        Definitions.Clear();
        ExcelTextDatabase database = new ExcelTextDatabase(k_DataResourceFileName);
        foreach (ExcelRow row in database.Rows)
        {
            if (!row["Prefab"].HasValue)
            {
                continue;
            }
            if (!MatchObjectDefinition.Definitions.ContainsKey(row["Prefab"]))
            {
                GuiManager.ErrorMessage("Build menu data names an unknown object: " + (string)row["Prefab"]);
                continue;
            }
            Definitions.Add(new BuildMenu_ItemDefinition(row));
        }
        Definitions = Definitions.OrderBy(definition => definition.Order).ToList();
    }
}
