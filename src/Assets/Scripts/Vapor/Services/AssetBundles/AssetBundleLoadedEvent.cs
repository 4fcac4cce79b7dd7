using UnityEngine;

namespace BrataRen.Framework.Services.AssetBundles
{
    /// <summary>
    /// One bundle finished loading; bundle is null when it failed.
    /// </summary>
    public delegate void AssetBundleLoadedEvent(string bundleName, AssetBundle bundle);
}
