public enum SortOrderTransferTypeID
{
    CollapseToZ,
    RemapTo1AsMinimum,
}
