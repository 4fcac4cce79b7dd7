using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.AssetBundles;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>The asset map (AssetMap, as Game.WaitForAssetMapToLoad loads it): the CDN's newer map, else the
    /// cached one, else the one baked into Resources; and the bundle downloads (AssetBundleDownloaderFactory).</summary>
    public class AssetMapTests : IDisposable
    {
        public AssetMapTests()
        {
            TestGame.Boot();
            AssetMap.ClearCache();
        }

        public void Dispose()
        {
            // Leave the map the game itself would load: the CDN's.
            AssetBundleUtility.ForceDisableDownloads(false);
            AssetMap.ClearCache();
            AssetMap.Reload();
            FrameDriver.RunUntil(AssetMap.IsLoaded, 100000);
        }

        [Fact]
        public void NewerRemoteMapIsDownloadedCachedAndUsedOfflineAfterwards()
        {
            long baked = AssetMap.GetAssetMapFromResources().version;

            AssetMap.Reload();
            Assert.True(FrameDriver.RunUntil(AssetMap.IsLoaded, 100000));
            Assert.Equal("R", AssetMap.VersionSource);
            long remote = AssetMap.GetVersion();
            Assert.True(remote > baked);

            // Offline: the cached remote map wins over the baked one.
            AssetBundleUtility.ForceDisableDownloads(true);
            AssetMap.Reload();
            Assert.True(AssetMap.IsLoaded());
            Assert.Equal("C", AssetMap.VersionSource);
            Assert.Equal(remote, AssetMap.GetVersion());

            // Without a cache, the baked map.
            AssetMap.ClearCache();
            AssetMap.Reload();
            Assert.Equal("L", AssetMap.VersionSource);
            Assert.Equal(baked, AssetMap.GetVersion());
        }

        [Fact]
        public void ABundleTheCdnLacksIsReportedAsAFailedDownload()
        {
            string error = null;
            Dictionary<string, AssetBundle> loaded = null;
            var missing = new AssetMapBundle { name = "t1_no_such_bundle", version = 1, bytes = 10, assets = new string[0], deps = new string[0] };
            AssetBundleDownloaderFactory.RequestAssetBundles(new HashSet<AssetMapBundle> { missing }, null, (bundles, e) => { loaded = bundles; error = e; });
            Assert.True(FrameDriver.RunUntil(() => loaded != null, 100000));
            Assert.Equal("failed to download one or more asset bundles", error);
            Assert.Null(loaded["t1_no_such_bundle"]);
        }

        [Fact]
        public void ABrokenCachedMapFallsBackToTheBakedOne()
        {
            PlayerPrefs.SetString("MD_ASSETMAP_JSON_" + AssetBundleUtility.GetPlatformSuffix(), "{broken");
            AssetBundleUtility.ForceDisableDownloads(true);
            AssetMap.Reload();
            Assert.Equal("L", AssetMap.VersionSource);
            Assert.Equal(AssetMap.GetAssetMapFromResources().version, AssetMap.GetVersion());
        }
    }
}
