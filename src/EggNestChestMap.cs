using System.Collections.Generic;

/// <summary>
/// Which chest and which vault hold each reward egg ("_Data_Egg Nest Chest Map": columns "Egg", "Chest", "Vault").
/// The bring-home menu offers a free egg as its chest, or sometimes as its vault.
/// </summary>
public static class EggNestChestMap
{
    public const string k_DataResourceFileName = "_Data_Egg Nest Chest Map";

    static readonly Dictionary<string, string> s_eggToChest = new Dictionary<string, string>();
    static readonly Dictionary<string, string> s_eggToVault = new Dictionary<string, string>();

    public static void Load()
    {
        s_eggToChest.Clear();
        s_eggToVault.Clear();

        ExcelTextDatabase database = new ExcelTextDatabase(k_DataResourceFileName);
        foreach (ExcelRow row in database.Rows)
        {
            if (!row.HasColumn("Egg") || !row["Egg"].HasValue)
            {
                continue;
            }
            string egg = row["Egg"];
            if (row.HasColumn("Chest") && row["Chest"].HasValue)
            {
                s_eggToChest[egg] = row["Chest"];
            }
            if (row.HasColumn("Vault") && row["Vault"].HasValue)
            {
                s_eggToVault[egg] = row["Vault"];
            }
        }
    }

    public static MatchObjectDefinition TryGetChestDefinition(string eggPrefabName)
    {
        return TryGetDefinition(s_eggToChest, eggPrefabName);
    }

    public static MatchObjectDefinition TryGetVaultDefinition(string eggPrefabName)
    {
        return TryGetDefinition(s_eggToVault, eggPrefabName);
    }

    static MatchObjectDefinition TryGetDefinition(Dictionary<string, string> map, string eggPrefabName)
    {
        string prefabName;
        if (eggPrefabName == null || !map.TryGetValue(eggPrefabName, out prefabName))
        {
            return null;
        }
        MatchObjectDefinition definition;
        return MatchObjectDefinition.Definitions.TryGetValue(prefabName, out definition) ? definition : null;
    }
}
