using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.AssetBundles
{
    /// <summary>
    /// Several bundles finished loading (by name); error is null when all of them loaded.
    /// </summary>
    public delegate void AssetBundlesLoadedEvent(Dictionary<string, AssetBundle> bundles, string error);
}
