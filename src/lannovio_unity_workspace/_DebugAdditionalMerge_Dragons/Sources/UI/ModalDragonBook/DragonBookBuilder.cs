using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons.Saving;

namespace BrataRen.MergeDragons.DragonBook
{
    /// <summary>
    /// Builds the dragon book: one tab per breed of GameData.breeds (in sort order, its icon the breed's first
    /// object), the saved seen / discovered breeds, and an item for every dragon and dragon egg in play.
    /// </summary>
    public static class DragonBookBuilder
    {
        public static DragonBook BuildBook(SaveData_DragonBook saveData)
        {
            var tabs = new List<DragonBookTab>();
            foreach (DragonBreed breed in GameData.breeds.OrderBy(b => b.sortOrder))
            {
                MatchObjectDefinition icon = MatchObjectDefinition.Definitions.Values
                    .Where(def => def.ChainLocID == breed.id)
                    .OrderBy(def => def.IsEgg ? 0 : 1)
                    .ThenBy(def => def.ItemLevel)
                    .FirstOrDefault();
                var tab = new DragonBookTab(breed, icon != null ? icon.PrefabName : string.Empty);
                tab.isSeen = saveData != null && saveData.seenBreeds != null && saveData.seenBreeds.Contains(breed.id);
                tab.isDiscovered = saveData != null && saveData.discoveredBreeds != null && saveData.discoveredBreeds.Contains(breed.id);
                tabs.Add(tab);
            }

            var book = new DragonBook(tabs);
            foreach (DrawnObject obj in GetAllObjs())
            {
                book.AddObj(obj, true);
            }
            return book;
        }

        /// <summary>The dragons and dragon eggs in play (not icons, not dying) whose chain is a breed of the book.</summary>
        public static IEnumerable<DrawnObject> GetAllObjs()
        {
            var breedIds = new HashSet<string>(GameData.breeds.Select(b => b.id));
            return DrawnObject.GetAllDrawnObjects()
                .Where(obj => obj != null && obj.Definition != null && !obj.IsIcon && !obj.Dead
                              && (obj.IsAMonster || obj.Definition.IsEgg)
                              && breedIds.Contains(obj.Definition.ChainLocID))
                .ToList();
        }
    }
}
