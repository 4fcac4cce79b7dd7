using System.Collections.Generic;
using BrataRen.Framework.Services.Advertising;
using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    public class RewardedAdsTests
    {
        [Fact]
        public void PrepareLoadsTheRewardedVideoThroughMoPubAndRaisesLoaded()
        {
            TestGame.Boot();
            GGAds.Init();
            bool alreadyLoaded = GGServices.GetAds().IsRewardedVideoLoaded(GGAds.ID_REWARDED_VIDEO);
            bool raised = false;
            System.EventHandler onLoaded = (s, e) => raised = true;
            GGAds.OnRewardedVideoLoaded += onLoaded;
            try
            {
                GGAds.PrepareRewardedVideo();
                Assert.True(ServiceBoot.RunUntil(() => GGServices.GetAds().IsRewardedVideoLoaded(GGAds.ID_REWARDED_VIDEO)));
                Assert.True(raised || alreadyLoaded);
            }
            finally
            {
                GGAds.OnRewardedVideoLoaded -= onLoaded;
                GGAds.Destroy();
            }
        }

        [Fact]
        public void ShowRewardedVideoCallsBackWithTheTagAndDataOnceRewarded()
        {
            ServiceBoot.RunUntil(GGAds.CanShowRewardedVideo);
            string tag = null;
            object data = null;

            GGAds.ShowRewardedVideo("sleep_skip", 42, (t, d) => { tag = t; data = d; });
            Assert.False(GGAds.CanShowRewardedVideo());
            Assert.True(ServiceBoot.RunUntil(() => tag != null));

            Assert.Equal("sleep_skip", tag);
            Assert.Equal(42, data);
        }

        [Fact]
        public void MoPubAdapterFiresShownToListenersWhenALoadedVideoPlays()
        {
            TestGame.Boot();
            IAdvertising ads = GGServices.GetAds();
            ads.PrepareRewardedVideo(GGAds.ID_REWARDED_VIDEO);
            Assert.True(ServiceBoot.RunUntil(() => ads.IsRewardedVideoLoaded(GGAds.ID_REWARDED_VIDEO)));
            var fired = new List<AdEvent>();
            ads.AddListener(AdEvent.REWARDED_SHOWN, (e, d) => fired.Add(e), true);

            ads.ShowRewardedVideo(GGAds.ID_REWARDED_VIDEO);

            Assert.True(ServiceBoot.RunUntil(() => fired.Count > 0));
            Assert.Equal(AdEvent.REWARDED_SHOWN, fired[0]);
        }

        [Fact]
        public void AdUnitStoreFindsTheUnitForTheDeviceAndSwapsInTheTestUnitInTestMode()
        {
            var store = AdUnitIDStoreBackendFactory.Create();
            store.SetAdUnitIdConfig(GGAds.adUnits);
            bool found = false;

            Assert.Equal("YOUR_REWARDED_TABLET_AD_UNIT_ID", store.GetAdUnitIdInfo(AdDeviceType.TABLET, GGAds.ID_REWARDED_VIDEO, ref found).adUnitId);
            Assert.True(found);
            Assert.Null(store.GetAdUnitIdInfo(AdDeviceType.MOBILE, "NO_SUCH_UNIT", ref found));
            Assert.False(found);

            store.SetTestMode(true);
            Assert.Equal("YOUR_MOBILE_REWARDED_VIDEO_AD_UNIT_ID", store.GetAdUnitIdInfo(AdDeviceType.MOBILE, GGAds.ID_REWARDED_VIDEO, ref found).adUnitId);
        }

        [Fact]
        public void TabletBannerFallsBackToTheMobileUnitWhenTheScreenIsTooSmall()
        {
            var store = AdUnitIDStoreBackendFactory.Create();
            store.SetAdUnitIdConfig(new List<AdUnitInfo>
            {
                new AdUnitInfo(AdDeviceType.MOBILE, "BANNER", "mobile-banner", AdType.BANNER),
                new AdUnitInfo(AdDeviceType.TABLET, "BANNER", "tablet-banner", AdType.BANNER),
            });
            bool found = false;
            store.SetScreenHasEnoughSpaceToShowBanner(false);

            Assert.Equal("mobile-banner", store.GetAdUnitIdInfo(AdDeviceType.TABLET, "BANNER", ref found).adUnitId);
        }

        [Fact]
        public void GdprManagerReEmitsMoPubConsentDialogEvents()
        {
            var manager = new GDPRManager();
            var types = new List<GDPREvent>();
            manager.AddEventListener(GDPREvent.ConsentDialogLoaded, (m, d) => types.Add(d.Type));
            manager.AddEventListener(GDPREvent.ConsentDialogShown, (m, d) => types.Add(d.Type));

            manager.LoadConsentDialog();
            manager.ShowConsentDialog();
            ServiceBoot.RunUntil(() => types.Count >= 2);

            Assert.Equal(new[] { GDPREvent.ConsentDialogLoaded, GDPREvent.ConsentDialogShown }, types);
        }
    }
}
