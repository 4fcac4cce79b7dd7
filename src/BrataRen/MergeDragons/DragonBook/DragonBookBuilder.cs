using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons.Saving;

namespace BrataRen.MergeDragons.DragonBook
{
    // Builds the dragon book from the breeds data, the saved seen/discovered breeds and the eggs and dragons in the camp.
    public static class DragonBookBuilder
    {
        public static DragonBook BuildBook(SaveData_DragonBook save)
        {
            var seen = new HashSet<string>(save != null && save.seenBreeds != null ? save.seenBreeds : new List<string>());
            var discovered = new HashSet<string>(save != null && save.discoveredBreeds != null ? save.discoveredBreeds : new List<string>());

            var tabs = new List<DragonBookTab>();
            foreach (DragonBreed breed in GameData.breeds ?? new DragonBreed[0])
            {
                var tab = new DragonBookTab(breed, GetBreedIconPrefab(breed.id))
                {
                    isSeen = seen.Contains(breed.id),
                    isDiscovered = discovered.Contains(breed.id),
                };
                tabs.Add(tab);
            }

            var book = new DragonBook(tabs);
            foreach (DrawnObject obj in GetAllObjs())
            {
                book.AddObj(obj, true);
            }
            return book;
        }

        // The breed's first dragon (its tab's icon): the lowest object of the chain that is not an egg.
        static string GetBreedIconPrefab(string breedId)
        {
            MatchObjectDefinition first = MatchObjectDefinition.Definitions.Values
                .Where(d => d.HasChain && d.ChainLocID == breedId)
                .OrderBy(d => d.IsEgg ? 1 : 0).ThenBy(d => d.ChainPosition)
                .FirstOrDefault();
            return first != null ? first.PrefabName : string.Empty;
        }

        // The eggs and dragons standing in the current level that belong to a breed of the book.
        public static List<DrawnObject> GetAllObjs()
        {
            var breedIds = new HashSet<string>((GameData.breeds ?? new DragonBreed[0]).Select(b => b.id));
            return DrawnObject.GetAllDrawnObjects()
                              .Where(o => o != null && !o.IsIcon && breedIds.Contains(DragonBook.GetBreedId(o) ?? string.Empty))
                              .ToList();
        }
    }
}
