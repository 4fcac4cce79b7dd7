namespace BrataRen.Framework.Services.AssetBundles
{
    /// <summary>
    /// Download progress: 0..1, bytes received so far, and the bundle being loaded.
    /// </summary>
    public delegate void AssetBundleProgressEvent(float progress, ulong bytes, string bundleName);
}
