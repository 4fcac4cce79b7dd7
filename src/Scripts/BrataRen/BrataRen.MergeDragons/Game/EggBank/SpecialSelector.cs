namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    // How a decision egg's content is chosen (column "Misc" of the egg-content sheet): a duplicate of an owned
    // object, any purchased object, or a purchased object weighted; None picks among the listed categories.
    public enum SpecialSelector
    {
        None = 0,
        Dupe = 1,
        Purchased = 2,
        PurchasedWeighted = 3,
    }
}
