public enum ObjectMovementStateID
{
    None,
    ObjectSelected_MouseDown,
    ObjectSelected_NoMouseDown,
    ObjectDragging,
    ObjectSelected_ReclickMouseDownOnSameObject,
    ObjectSelected_ReclickMouseDownOnNewSelectableObject,
    ObjectSelected_ReclickMouseDownOnNothingSelectable,
    MonsterSelected_ReclickMouseDownOnNonMonster,
    ObjectSwapTriggered_MouseStillDown,
}
