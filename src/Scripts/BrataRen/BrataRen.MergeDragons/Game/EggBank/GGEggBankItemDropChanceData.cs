namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    // The chance that an event drops Count egg-bank eggs.
    public class GGEggBankItemDropChanceData
    {
        public float Chance;
        public int Count;
    }
}
