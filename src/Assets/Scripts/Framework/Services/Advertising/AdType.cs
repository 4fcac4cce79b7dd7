namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// Kind of ad unit. UNKOWN (sic, as its callers spell it) also means "any kind" in filters.
    /// </summary>
    public enum AdType
    {
        UNKOWN = 0,
        BANNER = 1,
        INTERSTITIAL = 2,
        REWARDED_VIDEO = 3
    }
}
