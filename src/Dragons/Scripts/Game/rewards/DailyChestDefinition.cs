using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The loyalty (daily free) chest ladder ("_Data_Retention Chests": "Day", "Chest"): the chest given after a number
/// of daily chests already collected is the one of the highest day reached; past the last day the last chest repeats.
/// </summary>
public class DailyChestDefinition
{
    public const string k_DataResourceFileName = "_Data_Retention Chests";

    public static List<DailyChestDefinition> Definitions = new List<DailyChestDefinition>();

    public int Day;
    public string ChestId;

    public DailyChestDefinition(int day, string chestId)
    {
        Day = day;
        ChestId = chestId;
    }

    public static void LoadDailyChestDefinitions()
    {
        Definitions.Clear();
        ExcelTextDatabase database = new ExcelTextDatabase(k_DataResourceFileName);
        foreach (ExcelRow row in database.Rows)
        {
            if (!row["Chest"].HasValue)
            {
                continue;
            }
            string chestId = row["Chest"];
            if (!MatchObjectDefinition.Definitions.ContainsKey(chestId))
            {
                GuiManager.ErrorMessage("Retention chest data names an unknown object: " + chestId);
                continue;
            }
            Definitions.Add(new DailyChestDefinition(row["Day"].HasValue ? (int)row["Day"] : Definitions.Count, chestId));
        }
        Definitions = Definitions.OrderBy(definition => definition.Day).ToList();
    }

    public static DailyChestDefinition GetChestDefinitionAfterDays(int daysCollected)
    {
        if (Definitions.Count == 0)
        {
            GuiManager.ErrorMessage("No retention chest definitions are loaded.");
            return new DailyChestDefinition(daysCollected, string.Empty);
        }
        DailyChestDefinition result = Definitions[0];
        foreach (DailyChestDefinition definition in Definitions)
        {
            if (definition.Day > daysCollected)
            {
                break;
            }
            result = definition;
        }
        return result;
    }
}
