using System;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Advertising;
using BrataRen.MergeDragons;

/// <summary>
/// Whether a full-screen ad (rewarded video or interstitial) is on screen, so that the level does not run its
/// simulation behind it. Follows the ad service's shown / dismissed / failed events; it starts listening the first
/// time it is asked, once the ad service is registered.
/// </summary>
public static class AdManager
{
    static int s_adsShowing;
    static IAdvertising s_listenedService;

    public static bool AdIsPlaying
    {
        get
        {
            TryListen();
            return s_adsShowing > 0;
        }
    }

    static void TryListen()
    {
        if (!ServiceLocator.Instance.HasService<IAdvertising>())
        {
            return;
        }
        IAdvertising ads = GGServices.GetAds();
        if (ads == null || ads == s_listenedService)
        {
            return;
        }
        s_listenedService = ads;
        s_adsShowing = 0;
        Action<AdEvent, AdEventData> started = (evt, data) => s_adsShowing++;
        Action<AdEvent, AdEventData> ended = (evt, data) => s_adsShowing = Math.Max(0, s_adsShowing - 1);
        ads.AddListener(AdEvent.REWARDED_SHOWN, started);
        ads.AddListener(AdEvent.INTERSTITIAL_SHOWN, started);
        ads.AddListener(AdEvent.REWARDED_DISMISSED, ended);
        ads.AddListener(AdEvent.REWARDED_FAILED_TO_PLAY, ended);
        ads.AddListener(AdEvent.INTERSTITIAL_DISMISSED, ended);
    }
}
