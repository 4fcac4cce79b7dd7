using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons.Saving;

namespace BrataRen.MergeDragons.DragonBook
{
    // The dragon book's contents: one tab per breed (GameData.breeds, by sort order) and, per breed, the player's eggs
    // and dragons of it standing in the camp. A breed is discovered once the player has owned one of it, seen once
    // its tab was opened; both are saved (SaveData_DragonBook).
    public class DragonBook
    {
        private readonly DragonBookTab[] m_breeds;
        private readonly Dictionary<string, DragonBookTab> m_breedsById = new Dictionary<string, DragonBookTab>();
        private readonly Dictionary<string, List<DragonBookItem>> m_items = new Dictionary<string, List<DragonBookItem>>();
        private readonly Dictionary<ulong, DragonBookItem> m_itemsByGuid = new Dictionary<ulong, DragonBookItem>();
        private readonly Dictionary<string, DragonBookItem.MergeInfo> m_mergeInfoCache = new Dictionary<string, DragonBookItem.MergeInfo>();
        private int m_nextOrder;

        public DragonBook(IEnumerable<DragonBookTab> breeds)
        {
            m_breeds = breeds.OrderBy(b => b.order).ToArray();
            foreach (DragonBookTab breed in m_breeds)
            {
                m_breedsById[breed.breedId] = breed;
                m_items[breed.breedId] = new List<DragonBookItem>();
            }
        }

        public int breedCount { get { return m_breeds.Length; } }

        public DragonBookTab[] GetBreeds() { return m_breeds; }

        public DragonBookTab GetBreed(string breedId)
        {
            DragonBookTab breed;
            return breedId != null && m_breedsById.TryGetValue(breedId, out breed) ? breed : null;
        }

        // The breed of an egg or dragon: its chain's name key, which is the breed id of the breeds sheet.
        public static string GetBreedId(DrawnObject obj)
        {
            if (obj == null || obj.Definition == null || !obj.Definition.HasChain) return null;
            return obj.Definition.ChainLocID;
        }

        public List<DragonBookItem> GetItems(string breedId)
        {
            List<DragonBookItem> items;
            if (breedId == null || !m_items.TryGetValue(breedId, out items)) return new List<DragonBookItem>();
            return items.OrderByDescending(i => i.type == DragonBookItem.Type.Dragon).ThenByDescending(i => i.level).ThenBy(i => i.order).ToList();
        }

        public DragonBookItem GetItem(ulong guid)
        {
            DragonBookItem item;
            return m_itemsByGuid.TryGetValue(guid, out item) ? item : null;
        }

        // How many of the breed's dragons the player has, by level.
        public Dictionary<int, int> GetCountPerLevel(string breedId)
        {
            return GetItems(breedId).Where(i => i.type == DragonBookItem.Type.Dragon)
                                    .GroupBy(i => i.level).ToDictionary(g => g.Key, g => g.Count());
        }

        public bool IsValidObj(DrawnObject obj)
        {
            return obj != null && obj.GUID != 0 && !obj.IsIcon && GetBreed(GetBreedId(obj)) != null;
        }

        // Adds an egg or dragon of a known breed (discovering the breed); null when the object has no place in the book.
        public DragonBookItem AddObj(DrawnObject obj, bool discover)
        {
            if (!IsValidObj(obj)) return null;
            DragonBookItem existing = GetItem(obj.GUID);
            if (existing != null) return existing;

            MatchObjectDefinition def = obj.Definition;
            var item = new DragonBookItem
            {
                guid = obj.GUID,
                type = def.IsEgg ? DragonBookItem.Type.Egg : DragonBookItem.Type.Dragon,
                breedId = GetBreedId(obj),
                name = obj.IsAMonster && !string.IsNullOrEmpty(obj.AsMonster.FirstName) ? obj.AsMonster.FirstName : def.Name,
                prefab = def.PrefabName,
                level = def.VisibleLevel,
                dragonPower = def.IsAMonsterDef ? def.AsMonsterDef.DragonPower : 0,
                order = m_nextOrder++,
            };
            m_items[item.breedId].Add(item);
            m_itemsByGuid[item.guid] = item;
            m_mergeInfoCache.Remove(item.prefab);
            if (discover && item.type == DragonBookItem.Type.Dragon) GetBreed(item.breedId).isDiscovered = true;
            return item;
        }

        public void RemoveObj(DrawnObject obj)
        {
            if (obj == null) return;
            DragonBookItem item = GetItem(obj.GUID);
            if (item == null) return;
            m_itemsByGuid.Remove(item.guid);
            m_items[item.breedId].Remove(item);
            m_mergeInfoCache.Remove(item.prefab);
        }

        public void SetSeen(string breedId)
        {
            DragonBookTab breed = GetBreed(breedId);
            if (breed != null) breed.isSeen = true;
        }

        public void ClearMergeInfoCache()
        {
            m_mergeInfoCache.Clear();
        }

        // Whether the camp holds 5 (or at least 3) objects of this prefab that the book's merge button can merge.
        public DragonBookItem.MergeInfo GetMergeInfo(string prefab)
        {
            DragonBookItem.MergeInfo info;
            if (m_mergeInfoCache.TryGetValue(prefab, out info)) return info;
            int count = 0;
            MatchObjectDefinition def;
            List<DrawnObject> objects;
            if (MatchObjectDefinition.Definitions.TryGetValue(prefab, out def) && DrawnObject.DrawnObjectLists.TryGetValue(def, out objects))
                count = objects.Count(o => o != null && o.IsMergeableFromDragonBookUI());
            info = count >= 5 ? DragonBookItem.MergeInfo.Merge5 : count >= 3 ? DragonBookItem.MergeInfo.Merge3 : DragonBookItem.MergeInfo.None;
            m_mergeInfoCache[prefab] = info;
            return info;
        }

        public SaveData_DragonBook GetSaveObj()
        {
            return new SaveData_DragonBook
            {
                seenBreeds = m_breeds.Where(b => b.isSeen).Select(b => b.breedId).ToList(),
                discoveredBreeds = m_breeds.Where(b => b.isDiscovered).Select(b => b.breedId).ToList(),
            };
        }
    }
}
