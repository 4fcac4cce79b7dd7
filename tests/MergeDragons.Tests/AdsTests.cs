using System.Collections.Generic;
using BrataRen.Framework.Services.Advertising;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    public class AdsTests
    {
        /// <summary>The store as MoPubAdapter builds it, on a screen of the given size and density.</summary>
        static AdUnitIDStore StoreOn(int width, int height, float dpi, List<AdUnitInfo> units, bool testMode = false)
        {
            int w = Screen.width, h = Screen.height;
            float d = Screen.dpi;
            Screen.SetResolution(width, height, true);
            Screen.dpi = dpi;
            try { return new AdUnitIDStore(units, testMode); }
            finally { Screen.SetResolution(w, h, true); Screen.dpi = d; }
        }

        [Fact]
        public void RewardedVideoUnitIsChosenByTheDevicesDiagonal()
        {
            Assert.Equal("YOUR_REWARDED_MOBILE_AD_UNIT_ID", StoreOn(1080, 1920, 440f, GGAds.adUnits).GetAdUnitId(GGAds.ID_REWARDED_VIDEO));
            Assert.Equal("YOUR_REWARDED_TABLET_AD_UNIT_ID", StoreOn(1536, 2048, 264f, GGAds.adUnits).GetAdUnitId(GGAds.ID_REWARDED_VIDEO));
            Assert.Equal(new[] { "YOUR_REWARDED_TABLET_AD_UNIT_ID" }, StoreOn(1536, 2048, 264f, GGAds.adUnits).GetAllAdUnitIds());
        }

        [Fact]
        public void TabletTooNarrowForABannerGetsThePhoneBanner()
        {
            // 8.8 inches across (a tablet) but 691 dp wide, under the 728 dp of a tablet banner
            AdUnitIDStore narrow = StoreOn(1080, 1920, 250f, TestAdConfig.IDs);
            Assert.Equal("YOUR_MOBILE_BANNER_AD_UNIT_ID", narrow.GetAdUnitId(TestAdConfig.BANNER));
            Assert.Equal("YOUR_TABLET_INTERSTITIAL_AD_UNIT_ID", narrow.GetAdUnitId(TestAdConfig.INTERSTITIAL));
            Assert.Equal("YOUR_TABLET_BANNER_AD_UNIT_ID", StoreOn(1536, 2048, 264f, TestAdConfig.IDs).GetAdUnitId(TestAdConfig.BANNER));
        }

        [Fact]
        public void TestModeReplacesUnitsWithTheTestUnitOfTheirFormat()
        {
            AdUnitIDStore store = StoreOn(1080, 1920, 440f, GGAds.adUnits, true);
            Assert.Equal("YOUR_MOBILE_REWARDED_VIDEO_AD_UNIT_ID", store.GetAdUnitId(GGAds.ID_REWARDED_VIDEO));
            store.SetTestMode(false);
            Assert.Equal("YOUR_REWARDED_MOBILE_AD_UNIT_ID", store.GetAdUnitId(GGAds.ID_REWARDED_VIDEO));
            Assert.Null(store.GetAdUnitId("NO_SUCH_UNIT"));
            Assert.Equal("REWARDED_VIDEO", store.GetStringTypeOfAdUnit("YOUR_REWARDED_MOBILE_AD_UNIT_ID"));
        }
    }
}
