namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    // Slot of the egg-content sheet (column "Slot").
    public enum EggContentSlot
    {
        None = 0,
        Unopened = 1,
        Decision1 = 2,
        Decision2 = 3,
        Decision3 = 4,
    }
}
