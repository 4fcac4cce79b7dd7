using System;

namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// Ads service: rewarded videos, interstitials and the banner, with listeners per AdEvent.
    /// </summary>
    public interface IAdvertising : IService
    {
        // Rewarded video
        void EnableRewardedVideo();
        void PrepareRewardedVideo(string infoId);
        bool CanShowRewardedVideo(string infoId);
        void ShowRewardedVideo(string infoId, bool reloadAfterDismiss = false);
        bool IsRewardedVideoLoaded(string infoId);
        bool IsRewardedVideoLoading(string infoId);

        // Banner
        void ShowBanner();
        void HideBanner();
        bool IsBannerShown();
        void SetBannerPosition(BannerPosition bannerPosition);

        // Interstitial
        bool CanShowInterstitial(string infoId);
        void ShowInterstitial(string infoId, bool reloadAfterDismiss = false);
        void PrepareInterstitial(string infoId);
        bool IsInterstitialLoaded(string infoId);
        bool IsInterstitialLoading(string infoId);

        // Listeners
        void ResetListeners();
        void AddListener(AdEvent eventType, Action<AdEvent, AdEventData> callBack, bool singleFire = false);
        void RemoveListener(AdEvent eventType, Action<AdEvent, AdEventData> callBack);
    }
}
