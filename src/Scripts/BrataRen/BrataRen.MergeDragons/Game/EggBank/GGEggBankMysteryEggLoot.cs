namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    // What one mystery egg holds: count objects of prefabId.
    public class GGEggBankMysteryEggLoot
    {
        public string prefabId;
        public int count;
    }
}
