namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    // A possible loot of the egg bank's mystery egg (sheet "_Data_EggBankMysteryItems"), drawn by weight.
    public class GGEggBankMysteryEggLootData
    {
        public string saveId;
        public string prefabId;
        public int weight;
        public RangeI rangeDrop;
    }
}
