public enum DeadCellSearchID
{
    Any,
    NeedsHealing,
}
