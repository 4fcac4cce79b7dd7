/*
 * Holds one timed-shop entry: the shop id, prefab id, sale limit and purchase count. It can be
 * built empty, from a binary reader through Read, or from a sync object through Import. Export and
 * Import map each field to its SyncData_TimedShopEntry key.
 */
using BrataRen.MergeDragons.Saving;

namespace BrataRen.MergeDragons.Saving
{
    public class SaveData_TimedShopEntry : ISyncObject
    {
        public SaveData_TimedShopEntry()
        {
        }

        public SaveData_TimedShopEntry(GGBinaryReader r)
        {
            Read(r);
        }

        public SaveData_TimedShopEntry(SyncData_TimedShopEntry data)
        {
            Import(data);
        }

        public GGSyncObject Export()
        {
            var syncData = new SyncData_TimedShopEntry();
            syncData.SetValue((int)SyncData_TimedShopEntry.Keys.TimedShopId, m_timedShopId);
            syncData.SetValue((int)SyncData_TimedShopEntry.Keys.PrefabId, m_prefabId);
            syncData.SetValue((int)SyncData_TimedShopEntry.Keys.SaleLimit, m_saleLimit);
            syncData.SetValue((int)SyncData_TimedShopEntry.Keys.TimesPurchased, m_timesPurchased);
            return syncData;
        }

        public void Import(GGSyncObject syncData)
        {
            m_timedShopId = syncData.GetString((int)SyncData_TimedShopEntry.Keys.TimedShopId);
            m_prefabId = syncData.GetString((int)SyncData_TimedShopEntry.Keys.PrefabId);
            m_saleLimit = syncData.GetInt((int)SyncData_TimedShopEntry.Keys.SaleLimit);
            m_timesPurchased = syncData.GetInt((int)SyncData_TimedShopEntry.Keys.TimesPurchased);
        }

        /// <summary>
        /// Read depends on this exact order of format, shop id, prefab id, limit and purchases, so
        /// changing the order here breaks previously written data.
        /// </summary>
        public void Write(GGBinaryWriter w)
        {
            w.Write(Format);
            w.Write(m_timedShopId);
            w.Write(m_prefabId);
            w.Write(m_saleLimit);
            w.Write(m_timesPurchased);
        }

        public void Read(GGBinaryReader r)
        {
            int format = r.Read<int>();

            // If the stored format is older than Format, only the format int is consumed, so both
            // strings stay null and both counts stay zero.
            if (format >= Format)
            {
                m_timedShopId = r.Read<string>();
                m_prefabId = r.Read<string>();
                m_saleLimit = r.Read<int>();
                m_timesPurchased = r.Read<int>();
            }
        }

        public string m_timedShopId;
        public string m_prefabId;
        public int m_saleLimit;
        public int m_timesPurchased;

        public const int Format = 1;
    }
}
