namespace BrataRen.Framework.Services.AssetBundles
{
    /// <summary>
    /// Store platform the asset bundles were built for (picks the bundle file suffix).
    /// </summary>
    public enum AssetBundlePlatform
    {
        None = 0,
        Android = 1,
        iOS = 2,
        Amazon = 3
    }
}
