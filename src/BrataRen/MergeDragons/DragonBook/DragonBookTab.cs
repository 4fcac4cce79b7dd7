/*
 * Pairs a DragonBreed with a mutable prefab and discovered and seen flags; the id, rarity, sort
 * order and localized short name are read from the breed on every access.
 */
using I2.Loc;

namespace BrataRen.MergeDragons.DragonBook
{
    public class DragonBookTab
    {
        public string prefab;
        public bool isDiscovered;
        public bool isSeen;

        private readonly DragonBreed breed;

        public string breedId { get { return breed.id; } }
        public RarityID rarity { get { return breed.rarity; } }
        public int order { get { return breed.sortOrder; } }
        public string breedName { get { return ScriptLocalization.Get(breed.shortNameKey); } }

        public DragonBookTab(DragonBreed breed, string prefab)
        {
            this.breed = breed;
            this.prefab = prefab;
        }
    }
}
