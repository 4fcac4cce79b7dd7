using BrataRen.Framework.Context;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    public class AssetBundleTests
    {
        public AssetBundleTests() { TestGame.Boot(); }

        [Fact]
        public void EndpointAndAssetMapNameFollowTheSettingAndThePlatform()
        {
            object cdn = Context.GetInstance().GetData("ctx/assetbundleservice", "endpointurl");
            Assert.NotNull(cdn);
            Assert.Equal(cdn + "/Windows", AssetBundleUtility.EndPointUrl);
            Assert.Equal(AssetBundlePlatform.Android, AssetBundleUtility.GetAssetBundlePlatform());
            Assert.Equal("assetmap_a.json", AssetBundleUtility.GetAssetMapFilename());
        }

        [Fact]
        public void DownloadsStopWhenForcedOffOrOffline()
        {
            bool enabledSetting = GGServices.GetDB().GetBool("asset_bundle_enabled", true);
            try
            {
                GGServices.GetDB().SetBool("asset_bundle_enabled", true);
                Assert.True(AssetBundleUtility.IsAssetBundleDownloadEnabled());

                AssetBundleUtility.ForceDisableDownloads(true);
                Assert.False(AssetBundleUtility.IsAssetBundleDownloadEnabled());
                AssetBundleUtility.ForceDisableDownloads(false);

                Application.internetReachability = NetworkReachability.NotReachable;
                Assert.False(AssetBundleUtility.IsAssetBundleDownloadEnabled());
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

                GGServices.GetDB().SetBool("asset_bundle_enabled", false);
                Assert.False(AssetBundleUtility.IsAssetBundleDownloadEnabled());
            }
            finally
            {
                AssetBundleUtility.ForceDisableDownloads(false);
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                GGServices.GetDB().SetBool("asset_bundle_enabled", enabledSetting);
            }
        }

        [Fact]
        public void ABundleTheAssetMapDoesNotNameIsAnsweredWithAnError()
        {
            string answer = null;
            GGServices.GetAssetBundleService().LoadAssetBundlesAsync(new System.Collections.Generic.List<string> { "no_such_bundle" }, null,
                (bundles, error) => answer = error);
            Assert.Equal("requested unknown bundles", answer);
        }
    }
}
