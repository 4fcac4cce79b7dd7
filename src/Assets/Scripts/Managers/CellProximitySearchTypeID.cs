public enum CellProximitySearchTypeID
{
    PreferCloser,
    RandomFromAll,
}
