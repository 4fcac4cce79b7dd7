namespace BrataRen.MergeDragons.BrataRen.Game.EventsKind2
{
    // The score-puzzle booster the player has selected.
    public enum GGBoosterType
    {
        None = 0,
        ShovelSelected = 1,
        BombSelected = 2,
        SwapperSelected = 3,
    }
}
