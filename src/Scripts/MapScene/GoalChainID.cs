// Goal chains of a level (column "Chain" of the goals sheet).
public enum GoalChainID
{
    NONE = 0,
    A = 1,
    B = 2,
    C = 3,
}
