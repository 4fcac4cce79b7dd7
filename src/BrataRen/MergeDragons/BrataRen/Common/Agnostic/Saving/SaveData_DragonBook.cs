/*
 * Keeps two lists of breed names. Export and Import move them to and from a sync object keyed by
 * SyncData_DragonBook.Keys. The binary form is written as format, seen count, seen names,
 * discovered count, discovered names, and Read must consume them in that same order.
 */
using System.Collections.Generic;

namespace BrataRen.MergeDragons.Saving
{
    public class SaveData_DragonBook : IBinarySerialization, ISyncObject
    {
        public List<string> seenBreeds = new List<string>();
        public List<string> discoveredBreeds = new List<string>();
        public const int Format = 1;

        public GGSyncObject Export()
        {
            var syncData = new SyncData_DragonBook();
            syncData.SetValue((int) SyncData_DragonBook.Keys.SeenBreeds, GGSyncUtils.SerializeList(seenBreeds));
            syncData.SetValue((int) SyncData_DragonBook.Keys.DiscoveredBreeds, GGSyncUtils.SerializeList(discoveredBreeds));
            return syncData;
        }

        public void Import(GGSyncObject syncData)
        {
            // Replaces both lists with whatever TryDeserializeList returns, rather than merging
            // into the current contents.
            seenBreeds = GGSyncUtils.TryDeserializeList<string>(syncData, (int) SyncData_DragonBook.Keys.SeenBreeds);
            discoveredBreeds = GGSyncUtils.TryDeserializeList<string>(syncData, (int) SyncData_DragonBook.Keys.DiscoveredBreeds);
        }

        public void Write(GGBinaryWriter w)
        {
            w.Write(Format);
            w.Write(seenBreeds.Count);
            for (int i = 0; i < seenBreeds.Count; i++)
            {
                w.Write(seenBreeds[i]);
            }

            w.Write(discoveredBreeds.Count);
            for (int i = 0; i < discoveredBreeds.Count; i++)
            {
                w.Write(discoveredBreeds[i]);
            }
        }

        public void Read(GGBinaryReader r)
        {
            // A format value below 1 consumes only this int and leaves both lists as they were.
            int format = r.Read<int>();
            if (format >= 1)
            {
                // Clearing first means reading into a reused instance replaces its contents
                // instead of appending duplicates.
                seenBreeds.Clear();
                int num = r.Read<int>();
                for (int i = 0; i < num; i++)
                {
                    seenBreeds.Add(r.Read<string>());
                }

                discoveredBreeds.Clear();
                int num1 = r.Read<int>();
                for (int i = 0; i < num1; i++)
                {
                    discoveredBreeds.Add(r.Read<string>());
                }
            }
        }
    }
}
