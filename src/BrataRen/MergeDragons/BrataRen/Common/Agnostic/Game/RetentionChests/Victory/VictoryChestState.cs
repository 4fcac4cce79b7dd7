namespace BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory
{
    // State of a victory chest slot, computed by VictoryChestVO.GetState().
    public enum VictoryChestState
    {
        Empty = 0,
        Locked = 1,
        Unlocking = 2,
        Ready = 3,
    }
}
