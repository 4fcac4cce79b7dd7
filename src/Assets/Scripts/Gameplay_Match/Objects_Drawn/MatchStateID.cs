/// The state of a DrawnObject's match state machine (DrawnObject.State).
public enum MatchStateID
{
    InLevel = 0,
    SwoopingToCell = 1,
    ReservedForMatch = 2,
    Matching = 3,
    Match = InLevel, // Monster.Update reads the live state under this name
    Keyhole = 5,
    Icon = 6,
    DrawOnly = 7,
}
