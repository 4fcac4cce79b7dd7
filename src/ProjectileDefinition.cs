using System.Collections.Generic;

/// <summary>
/// Projectiles that dragons and enemies shoot ("_Data_Projectiles": "Name", "Prefab", "Speed", "Damage", "Hit Prefab"),
/// by name.
/// </summary>
public class ProjectileDefinition
{
    public const string k_DataResourceFileName = "_Data_Projectiles";

    public static UberDictionary<string, ProjectileDefinition> Definitions = new UberDictionary<string, ProjectileDefinition>("ProjectileDefinitions", "ProjectileDefinition.cs");

    public string Name;
    public string PrefabName;
    public float Speed;
    public int Damage;
    public string HitPrefabName;

    public ProjectileDefinition(ExcelRow row)
    {
        Name = row["Name"];
        PrefabName = row.HasColumn("Prefab") && row["Prefab"].HasValue ? (string)row["Prefab"] : Name;
        Speed = row.HasColumn("Speed") ? (float)row["Speed"] : 0f;
        Damage = row.HasColumn("Damage") ? (int)row["Damage"] : 0;
        HitPrefabName = row.HasColumn("Hit Prefab") ? (string)row["Hit Prefab"] : string.Empty;
    }

    public static void LoadProjectileDefinitions()
    {
        Definitions.Clear();
        ExcelTextDatabase database = new ExcelTextDatabase(k_DataResourceFileName);
        foreach (ExcelRow row in database.Rows)
        {
            if (!row["Name"].HasValue)
            {
                continue;
            }
            ProjectileDefinition definition = new ProjectileDefinition(row);
            if (Definitions.ContainsKey(definition.Name))
            {
                GuiManager.ErrorMessage("Projectile defined twice: " + definition.Name);
                continue;
            }
            Definitions.Add(definition.Name, definition);
        }
    }
}
