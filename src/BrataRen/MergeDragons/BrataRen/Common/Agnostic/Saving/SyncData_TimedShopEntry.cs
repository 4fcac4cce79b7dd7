/*
 * The int values of this enum are the sync keys under which SaveData_TimedShopEntry stores each of
 * its four fields.
 */
namespace BrataRen.MergeDragons.Saving
{
    public class SyncData_TimedShopEntry : GGSyncObject
    {
        public enum Keys
        {
            TimedShopId,
            PrefabId,
            SaleLimit,
            TimesPurchased,
        }
    }
}
