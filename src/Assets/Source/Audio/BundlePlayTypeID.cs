public enum BundlePlayTypeID
{
    Random,
    Sequential,
}
