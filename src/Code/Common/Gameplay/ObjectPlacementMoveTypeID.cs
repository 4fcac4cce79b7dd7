public enum ObjectPlacementMoveTypeID
{
    Jump,
    Swoop,
}
