using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Special merges ("_Data_Match Recipes": "Ingredients" (a list of object names), "Result"): the objects that,
/// merged together, give the result. Loaded before the object definitions; CleanUp, once those are loaded, drops
/// the recipes that name objects the game does not have.
/// </summary>
public class MatchRecipe
{
    public const string k_DataResourceFileName = "_Data_Match Recipes";

    public static List<MatchRecipe> Recipes = new List<MatchRecipe>();

    public List<string> Ingredients;
    public string Result;

    public MatchRecipe(IEnumerable<string> ingredients, string result)
    {
        Ingredients = ingredients.Where(name => !string.IsNullOrEmpty(name)).Select(name => name.Trim()).ToList();
        Result = result;
    }

    /// True when the merged objects (their prefab names) hold every ingredient, as many times as it is named.
    public bool MadeFrom(IEnumerable<string> merged)
    {
        List<string> left = merged.ToList();
        return Ingredients.All(left.Remove);
    }

    public static void LoadRecipes()
    {
        Recipes.Clear();
        ExcelTextDatabase database = new ExcelTextDatabase(k_DataResourceFileName);
        foreach (ExcelRow row in database.Rows)
        {
            if (!row["Result"].HasValue || !row["Ingredients"].HasValue)
            {
                continue;
            }
            Recipes.Add(new MatchRecipe(row["Ingredients"].StringArray(), row["Result"]));
        }
    }

    public static void CleanUp()
    {
        foreach (MatchRecipe recipe in Recipes.ToArray())
        {
            string unknown = recipe.Ingredients.Concat(new[] { recipe.Result })
                .FirstOrDefault(name => !MatchObjectDefinition.Definitions.ContainsKey(name));
            if (unknown != null || recipe.Ingredients.Count == 0)
            {
                GuiManager.ErrorMessage("Match recipe for " + recipe.Result + " names an unknown object: " + unknown);
                Recipes.Remove(recipe);
            }
        }
    }
}
