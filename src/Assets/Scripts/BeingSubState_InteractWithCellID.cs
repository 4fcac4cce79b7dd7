public enum BeingSubState_InteractWithCellID
{
    NONE,
    EnRoute,
    JustArrived,
    Interacting,
}
