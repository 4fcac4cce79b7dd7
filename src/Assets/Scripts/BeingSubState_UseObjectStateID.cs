public enum BeingSubState_UseObjectStateID
{
    NONE,
    EnRoute,
    JustArrivedAtObject,
    StartUsingObject,
    UsingObject,
}
