using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;

namespace BrataRen.MergeDragons
{
    // Save file of the egg bank: the names of the collected eggs. Loading hands them to GGEggBankManager,
    // saving reads them from it (like SaveData_PurchaseHistory does with PurchaseHistoryManager).
    public class SaveData_EggBank : IBinarySerialization, ISyncObject
    {
        public const int Format = 1;

        public SaveData_EggBank() { }

        public SaveData_EggBank(GGBinaryReader r)
        {
            Read(r);
        }

        public GGSyncObject Export()
        {
            var syncData = new SyncData_EggBank();
            syncData.SetValue((int)SyncData_EggBank.Keys.CollectedEggs, GGSyncUtils.SerializeList(GetCollectedEggNames()));
            return syncData;
        }

        public void Import(GGSyncObject syncData)
        {
            var eggs = GGSyncUtils.TryDeserializeList<string>(syncData, (int)SyncData_EggBank.Keys.CollectedEggs);
            GGEggBankManager.LoadEggsFromSaveData(eggs ?? new List<string>());
        }

        public void Write(GGBinaryWriter w)
        {
            w.Write(Format);
            w.Write(GetCollectedEggNames());
        }

        public void Read(GGBinaryReader r)
        {
            int format = r.Read<int>();
            if (format >= 1)
            {
                GGEggBankManager.LoadEggsFromSaveData(r.ReadList<string>());
            }
        }

        public static IBinarySerialization GetSaveDataObject()
        {
            return new SaveData_EggBank();
        }

        private static List<string> GetCollectedEggNames()
        {
            return GGEggBankManager.CollectedEggs.Select(egg => egg.Name).ToList();
        }
    }
}
