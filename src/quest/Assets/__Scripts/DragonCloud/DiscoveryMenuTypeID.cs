public enum DiscoveryMenuTypeID
{
    ChainInfo,
}
