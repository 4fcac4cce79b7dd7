using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons.Saving;

namespace BrataRen.MergeDragons.DragonBook
{
    /// <summary>
    /// The dragon book's content: the breed tabs and, per breed, the player's dragons and dragon eggs in play
    /// (by GUID). A breed becomes discovered when one of its objects is added. Merge info (can three or five of an
    /// object be merged from the book) is counted once per object kind until the cache is cleared.
    /// </summary>
    public class DragonBook
    {
        readonly List<DragonBookTab> m_breeds;
        readonly Dictionary<string, DragonBookTab> m_breedsById = new Dictionary<string, DragonBookTab>();
        readonly Dictionary<string, List<DragonBookItem>> m_itemsByBreed = new Dictionary<string, List<DragonBookItem>>();
        readonly Dictionary<ulong, DragonBookItem> m_itemsByGuid = new Dictionary<ulong, DragonBookItem>();
        readonly Dictionary<string, DragonBookItem.MergeInfo> m_mergeInfoCache = new Dictionary<string, DragonBookItem.MergeInfo>();

        public DragonBook(List<DragonBookTab> breeds)
        {
            m_breeds = breeds;
            foreach (DragonBookTab breed in breeds)
            {
                m_breedsById[breed.breedId] = breed;
                m_itemsByBreed[breed.breedId] = new List<DragonBookItem>();
            }
        }

        public int breedCount { get { return m_breeds.Count; } }

        public static string GetBreedId(DrawnObject obj)
        {
            return obj != null && obj.Definition != null ? obj.Definition.ChainLocID : null;
        }

        public DragonBookTab[] GetBreeds()
        {
            return m_breeds.ToArray();
        }

        public DragonBookTab GetBreed(string breedId)
        {
            DragonBookTab breed;
            return breedId != null && m_breedsById.TryGetValue(breedId, out breed) ? breed : null;
        }

        /// <summary>A breed's items: dragons before eggs, higher levels first.</summary>
        public List<DragonBookItem> GetItems(string breedId)
        {
            List<DragonBookItem> items;
            if (breedId == null || !m_itemsByBreed.TryGetValue(breedId, out items))
            {
                return new List<DragonBookItem>();
            }
            List<DragonBookItem> ordered = items
                .OrderBy(item => item.type == DragonBookItem.Type.Dragon ? 0 : 1)
                .ThenByDescending(item => item.level)
                .ThenBy(item => item.guid)
                .ToList();
            for (int i = 0; i < ordered.Count; i++)
            {
                ordered[i].order = i;
            }
            return ordered;
        }

        public DragonBookItem GetItem(ulong guid)
        {
            DragonBookItem item;
            return m_itemsByGuid.TryGetValue(guid, out item) ? item : null;
        }

        /// <summary>How many of the breed's objects the player has per level.</summary>
        public Dictionary<int, int> GetCountPerLevel(string breedId)
        {
            return GetItems(breedId).GroupBy(item => item.level).OrderBy(g => g.Key).ToDictionary(g => g.Key, g => g.Count());
        }

        public void SetSeen(string breedId)
        {
            DragonBookTab breed = GetBreed(breedId);
            if (breed != null)
            {
                breed.isSeen = true;
            }
        }

        public bool IsValidObj(DrawnObject obj)
        {
            return obj != null && obj.Definition != null && !obj.IsIcon
                   && (obj.IsAMonster || obj.Definition.IsEgg)
                   && GetBreed(GetBreedId(obj)) != null;
        }

        /// <summary>Adds a dragon or dragon egg; null when it is not one of the book's or is already in it.</summary>
        public DragonBookItem AddObj(DrawnObject obj, bool markBreedDiscovered)
        {
            if (!IsValidObj(obj) || m_itemsByGuid.ContainsKey(obj.GUID))
            {
                return null;
            }
            MatchObjectDefinition def = obj.Definition;
            var item = new DragonBookItem
            {
                guid = obj.GUID,
                type = obj.IsAMonster ? DragonBookItem.Type.Dragon : DragonBookItem.Type.Egg,
                breedId = def.ChainLocID,
                name = obj.IsAMonster && !string.IsNullOrEmpty(obj.AsMonster.FirstName) ? obj.AsMonster.FirstName : def.Name,
                prefab = def.PrefabName,
                level = def.VisibleLevel,
                dragonPower = def.DragonPower
            };
            m_itemsByGuid[item.guid] = item;
            m_itemsByBreed[item.breedId].Add(item);
            m_mergeInfoCache.Remove(item.prefab);
            if (markBreedDiscovered)
            {
                GetBreed(item.breedId).isDiscovered = true;
            }
            return item;
        }

        public void RemoveObj(DrawnObject obj)
        {
            DragonBookItem item;
            if (obj == null || !m_itemsByGuid.TryGetValue(obj.GUID, out item))
            {
                return;
            }
            m_itemsByGuid.Remove(obj.GUID);
            m_itemsByBreed[item.breedId].Remove(item);
            m_mergeInfoCache.Remove(item.prefab);
        }

        public void ClearMergeInfoCache()
        {
            m_mergeInfoCache.Clear();
        }

        /// <summary>Whether five, or three, objects of this kind can be merged from the book right now.</summary>
        public DragonBookItem.MergeInfo GetMergeInfo(string prefab)
        {
            DragonBookItem.MergeInfo info;
            if (m_mergeInfoCache.TryGetValue(prefab, out info))
            {
                return info;
            }
            int mergeable = 0;
            MatchObjectDefinition def;
            List<DrawnObject> objects;
            if (MatchObjectDefinition.Definitions.TryGetValue(prefab, out def) && DrawnObject.DrawnObjectLists.TryGetValue(def, out objects))
            {
                mergeable = objects.Count(obj => obj != null && obj.IsMergeableFromDragonBookUI());
            }
            info = mergeable >= 5 ? DragonBookItem.MergeInfo.Merge5
                 : mergeable >= 3 ? DragonBookItem.MergeInfo.Merge3
                 : DragonBookItem.MergeInfo.None;
            m_mergeInfoCache[prefab] = info;
            return info;
        }

        public SaveData_DragonBook GetSaveObj()
        {
            return new SaveData_DragonBook
            {
                seenBreeds = m_breeds.Where(b => b.isSeen).Select(b => b.breedId).ToList(),
                discoveredBreeds = m_breeds.Where(b => b.isDiscovered).Select(b => b.breedId).ToList()
            };
        }
    }
}
