// Stand-in for MoPubAndroid of the MoPub SDK for Unity (no ad network is reached): the SDK initialises, a requested
// banner, interstitial or rewarded video loads after LoadSeconds of game time, and a shown ad plays for
// PlaySeconds and ends, raising the MoPubManager events in the order the SDK does (a rewarded video: shown,
// reward received, closed). Events come on later frames (FrameDriver), as the native SDK's do.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoPubAndroid : MoPubBase
{
    public static float LoadSeconds = 0.5f;
    public static float PlaySeconds = 1f;

    static bool s_Initialized;
    static readonly HashSet<string> s_Interstitials = new HashSet<string>();
    static readonly HashSet<string> s_RewardedVideos = new HashSet<string>();
    static readonly Dictionary<string, bool> s_Banners = new Dictionary<string, bool>(); // adUnitId -> shown

    /// <summary>Every call made, in order, for a run to read.</summary>
    public static readonly List<string> Calls = new List<string>();

    public static bool? IsGdprApplicable { get { return s_Initialized ? false : (bool?)null; } }

    static void Record(string call) { Calls.Add(call); Debug.Log("[MoPub stand-in] " + call); }

    static void Later(float seconds, Action action) { FrameDriver.Schedule(seconds, action); }

    public static void InitializeSdk(string anyAdUnitId)
    {
        Record("InitializeSdk " + anyAdUnitId);
        Later(0f, () => { s_Initialized = true; MoPubManager.EmitSdkInitialized(anyAdUnitId); });
    }

    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds) { Record("LoadBannerPlugins " + string.Join(",", adUnitIds)); }
    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds) { Record("LoadInterstitialPlugins " + string.Join(",", adUnitIds)); }
    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds) { Record("LoadRewardedVideoPlugins " + string.Join(",", adUnitIds)); }

    public static void LoadConsentDialog()
    {
        Record("LoadConsentDialog");
        Later(0f, MoPubManager.EmitConsentDialogLoaded);
    }

    public static void ShowConsentDialog()
    {
        Record("ShowConsentDialog");
        Later(0f, MoPubManager.EmitConsentDialogShown);
    }

    #region Banners
    public static void CreateBanner(string adUnitId, AdPosition position)
    {
        Record("CreateBanner " + adUnitId + " " + position);
        s_Banners[adUnitId] = true;
        Later(LoadSeconds, () => { if (s_Banners.ContainsKey(adUnitId)) MoPubManager.EmitBannerLoaded(adUnitId, 320f, 50f); });
    }

    public static void ShowBanner(string adUnitId, bool shouldShow)
    {
        Record("ShowBanner " + adUnitId + " " + shouldShow);
        if (!s_Banners.ContainsKey(adUnitId)) return;
        s_Banners[adUnitId] = shouldShow;
        Later(0f, () => MoPubManager.EmitBannerVisibility(adUnitId, shouldShow));
    }

    public static bool IsBannerShown(string adUnitId)
    {
        bool shown;
        return s_Banners.TryGetValue(adUnitId, out shown) && shown;
    }

    public static void DestroyBanner(string adUnitId)
    {
        Record("DestroyBanner " + adUnitId);
        s_Banners.Remove(adUnitId);
    }
    #endregion

    #region Interstitials
    public static void RequestInterstitialAd(string adUnitId, string keywords = "", string userDataKeywords = "")
    {
        Record("RequestInterstitialAd " + adUnitId);
        Later(LoadSeconds, () => { s_Interstitials.Add(adUnitId); MoPubManager.EmitInterstitialLoaded(adUnitId); });
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        Record("ShowInterstitialAd " + adUnitId);
        if (!s_Interstitials.Remove(adUnitId))
        {
            Later(0f, () => MoPubManager.EmitInterstitialFailed(adUnitId, "No interstitial loaded for " + adUnitId));
            return;
        }
        Later(0f, () => MoPubManager.EmitInterstitialShown(adUnitId));
        Later(PlaySeconds, () => MoPubManager.EmitInterstitialDismissed(adUnitId));
    }
    #endregion

    #region Rewarded videos
    public static void RequestRewardedVideo(string adUnitId, List<object> mediationSettings = null, string keywords = null,
        string userDataKeywords = null, double latitude = 99999, double longitude = 99999, string customerId = null)
    {
        Record("RequestRewardedVideo " + adUnitId);
        Later(LoadSeconds, () => { s_RewardedVideos.Add(adUnitId); MoPubManager.EmitRewardedLoaded(adUnitId); });
    }

    public static bool HasRewardedVideo(string adUnitId) { return s_RewardedVideos.Contains(adUnitId); }

    public static void ShowRewardedVideo(string adUnitId, string customData = null)
    {
        Record("ShowRewardedVideo " + adUnitId);
        if (!s_RewardedVideos.Remove(adUnitId))
        {
            Later(0f, () => MoPubManager.EmitRewardedFailedToPlay(adUnitId, "No rewarded video loaded for " + adUnitId));
            return;
        }
        Later(0f, () => MoPubManager.EmitRewardedShown(adUnitId));
        Later(PlaySeconds, () =>
        {
            MoPubManager.EmitRewardReceived(adUnitId, "reward", 1f);
            MoPubManager.EmitRewardedClosed(adUnitId);
        });
    }
    #endregion
}
