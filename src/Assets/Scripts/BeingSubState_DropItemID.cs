public enum BeingSubState_DropItemID
{
    NONE,
    EnRoute,
    JustArrived,
    PausingToThink,
}
