/*
 * The int values of this enum are the sync keys for SaveData_ShopLimitedItem's id and purchase
 * count.
 */
namespace BrataRen.MergeDragons.Saving
{
    public class SyncData_ShopLimitedItem : GGSyncObject
    {
        public enum Keys
        {
            PrefabId,
            TotalPurchased,
        }
    }
}
