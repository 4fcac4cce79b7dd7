namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    // One possible content of an egg-bank egg slot: object categories ("Type", comma list), how to choose, and its chance.
    public class GGEggBankEggContentData
    {
        public string Type;
        public SpecialSelector Selector;
        public float Chance;
    }
}
