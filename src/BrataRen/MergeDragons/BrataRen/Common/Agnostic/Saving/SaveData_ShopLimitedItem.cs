/*
 * Records how many times one prefab id has been bought. It can be built empty, from a binary
 * reader, or from a sync object, and the last two constructors delegate to Read or Import. The
 * binary layout is format, then id, then purchase count.
 */
using BrataRen.MergeDragons.Saving;

namespace BrataRen.MergeDragons.Saving
{
    public class SaveData_ShopLimitedItem : ISyncObject
    {
        public SaveData_ShopLimitedItem()
        {
        }

        public SaveData_ShopLimitedItem(GGBinaryReader r)
        {
            Read(r);
        }

        public SaveData_ShopLimitedItem(SyncData_ShopLimitedItem data)
        {
            Import(data);
        }

        public GGSyncObject Export()
        {
            var syncData = new SyncData_ShopLimitedItem();
            syncData.SetValue((int)SyncData_ShopLimitedItem.Keys.PrefabId, m_prefabId);
            syncData.SetValue((int)SyncData_ShopLimitedItem.Keys.TotalPurchased, m_totalPurchased);
            return syncData;
        }

        public void Import(GGSyncObject syncData)
        {
            m_prefabId = syncData.GetString((int)SyncData_ShopLimitedItem.Keys.PrefabId);
            m_totalPurchased = syncData.GetInt((int)SyncData_ShopLimitedItem.Keys.TotalPurchased);
        }

        public void Write(GGBinaryWriter w)
        {
            w.Write(Format);
            w.Write(m_prefabId);
            w.Write(m_totalPurchased);
        }

        public void Read(GGBinaryReader r)
        {
            int format = r.Read<int>();

            // If the stored format is older than Format, only the format int is consumed, and the
            // id and count keep their defaults (null and zero).
            if (format >= Format)
            {
                m_prefabId = r.Read<string>();
                m_totalPurchased = r.Read<int>();
            }
        }

        public string m_prefabId;
        public int m_totalPurchased;

        public const int Format = 1;
    }
}
