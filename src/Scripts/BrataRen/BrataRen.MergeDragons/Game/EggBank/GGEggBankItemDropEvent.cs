namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    // What drops an egg-bank item (column "Event" of the drop-chance sheet).
    public enum GGEggBankItemDropEvent
    {
        None = 0,
        DailyChest = 1,
        Kala = 2,
    }
}
