public enum DeathReasonID
{
    Error,
    Tapped,
    ReachedTarget,
    PurposeFulfilled,
    UnSummoned,
    CheatUsed,
}
