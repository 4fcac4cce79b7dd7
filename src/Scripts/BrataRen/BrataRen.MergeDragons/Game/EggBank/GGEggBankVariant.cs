namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    // The egg bank's A/B test variant (JSON of the test key "egg_bank"): whether the bank is on and how opening it is
    // priced (a flat price, or the price per collected egg). A struct, so that "no variant" reads as off.
    public struct GGEggBankVariant
    {
        public bool isEnabled;
        public Pricing pricing;

        public struct Pricing
        {
            public bool isFlat;
            public int value;
        }
    }
}
