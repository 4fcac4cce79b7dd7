public enum BeingSubstate_InBattleID
{
    NONE,
    GetIntoPosition,
    JustArrivedAtTarget,
    Attacking,
}
