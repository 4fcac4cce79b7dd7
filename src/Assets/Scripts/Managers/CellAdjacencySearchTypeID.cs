public enum CellAdjacencySearchTypeID
{
    AllowAll,
    PreferAdjacent,
}
