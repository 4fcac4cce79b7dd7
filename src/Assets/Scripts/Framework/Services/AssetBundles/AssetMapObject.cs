/*
 * An asset map holding a version and its bundles, with lookups of a bundle by its name or by an
 * asset it contains.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.AssetBundles
{
    public class AssetMapObject
    {
        public long version;
        public AssetMapBundle[] bundles;

        public AssetMapBundle GetBundleInfo(string bundleName)
        {
            foreach (var bundle in bundles)
            {
                // A linear scan; the first bundle with the name wins, and the result is null if
                // none match.
                if (bundle.name == bundleName) return bundle;
            }
            return null;
        }

        public Dictionary<string, AssetMapBundle> CreateAssetLookupTable()
        {
            var d = new Dictionary<string, AssetMapBundle>();
            foreach (var bundle in bundles)
            {
                foreach (var assetName in bundle.assets)
                {
                    // An asset listed in several bundles maps to the first one; for example,
                    // bundles A and B both holding "x" give x → A.
                    if(d.ContainsKey(assetName) == false) d.Add(assetName, bundle);
                }
            }
            return d;
        }
    }
}
