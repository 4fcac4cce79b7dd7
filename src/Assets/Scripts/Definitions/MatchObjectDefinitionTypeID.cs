public enum MatchObjectDefinitionTypeID
{
    Object = 0,
    Monster = 1,
    Enemy = 2,
}
