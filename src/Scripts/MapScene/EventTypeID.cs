public enum EventTypeID
{
    None = 0,
    Type1_ResourceCollection = 1,
    Type2_ScorePuzzle = 2,
}
