namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    // What opening the royal egg bank gives: the collected eggs, and a mystery egg when the bank was full.
    public class GGRoyalEggBankContents
    {
        public string[] prefabs = new string[0];
        public bool rewardMysteryEgg;
    }
}
