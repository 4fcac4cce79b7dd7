/*
 * The int values of this enum are the sync keys under which SaveData_DragonBook stores its two
 * lists.
 */
namespace BrataRen.MergeDragons.Saving
{
    public class SyncData_DragonBook : GGSyncObject
    {
        public enum Keys
        {
            SeenBreeds,
            DiscoveredBreeds,
        }
    }
}
