namespace BrataRen.MergeDragons.UI
{
    public enum DiscoveryMenuTypeID
    {
        ChainInfo,
    }
}
