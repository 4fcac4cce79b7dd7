// Stand-in for MoPubManager of the MoPub SDK for Unity: the static events through which the SDK reports
// initialisation, banners, interstitials, rewarded videos and GDPR consent. Here MoPubAndroid raises them.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoPubManager : MonoBehaviour
{
    public static event Action<string> OnSdkInitalizedEvent;

    // Banners: (adUnitId, [width, height,] networkName, networkData)
    public static event Action<string, float, float, string, Dictionary<string, object>> OnAdLoadedEvent;
    public static event Action<string, string, Dictionary<string, object>> OnAdFailedEvent;
    public static event Action<string, string, Dictionary<string, object>> OnAdClickedEvent;
    public static event Action<string, string, Dictionary<string, object>> OnAdExpandedEvent;
    public static event Action<string, string, Dictionary<string, object>> OnAdCollapsedEvent;
    public static event Action<string, bool> OnBannerVisibilityChangedEvent;

    // Interstitials
    public static event Action<string, string, Dictionary<string, object>> OnInterstitialLoadedEvent;
    public static event Action<string, string, string, Dictionary<string, object>> OnInterstitialFailedEvent;
    public static event Action<string, string, Dictionary<string, object>> OnInterstitialShownEvent;
    public static event Action<string, string, Dictionary<string, object>> OnInterstitialDismissedEvent;
    public static event Action<string, string, Dictionary<string, object>> OnInterstitialExpiredEvent;
    public static event Action<string, string, Dictionary<string, object>> OnInterstitialClickedEvent;

    // Rewarded videos
    public static event Action<string, string, Dictionary<string, object>> OnRewardedVideoLoadedEvent;
    public static event Action<string, string, string, Dictionary<string, object>> OnRewardedVideoFailedEvent;
    public static event Action<string, string, Dictionary<string, object>> OnRewardedVideoExpiredEvent;
    public static event Action<string, string, Dictionary<string, object>> OnRewardedVideoShownEvent;
    public static event Action<string, string, string, Dictionary<string, object>> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float, string, Dictionary<string, object>> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string, string, Dictionary<string, object>> OnRewardedVideoClosedEvent;

    // GDPR consent
    public static event Action<MoPubBase.Consent.Status, MoPubBase.Consent.Status, bool> OnConsentStatusChangedEvent;
    public static event Action OnConsentDialogLoadedEvent;
    public static event Action<string> OnConsentDialogFailedEvent;
    public static event Action OnConsentDialogShownEvent;

    internal const string NetworkName = "standin";

    static Dictionary<string, object> NetworkData() { return new Dictionary<string, object> { { "network", NetworkName } }; }

    internal static void EmitSdkInitialized(string adUnitId) { OnSdkInitalizedEvent?.Invoke(adUnitId); }
    internal static void EmitBannerLoaded(string adUnitId, float width, float height) { OnAdLoadedEvent?.Invoke(adUnitId, width, height, NetworkName, NetworkData()); }
    internal static void EmitBannerVisibility(string adUnitId, bool visible) { OnBannerVisibilityChangedEvent?.Invoke(adUnitId, visible); }
    internal static void EmitInterstitialLoaded(string adUnitId) { OnInterstitialLoadedEvent?.Invoke(adUnitId, NetworkName, NetworkData()); }
    internal static void EmitInterstitialShown(string adUnitId) { OnInterstitialShownEvent?.Invoke(adUnitId, NetworkName, NetworkData()); }
    internal static void EmitInterstitialDismissed(string adUnitId) { OnInterstitialDismissedEvent?.Invoke(adUnitId, NetworkName, NetworkData()); }
    internal static void EmitInterstitialFailed(string adUnitId, string error) { OnInterstitialFailedEvent?.Invoke(adUnitId, error, NetworkName, NetworkData()); }
    internal static void EmitRewardedLoaded(string adUnitId) { OnRewardedVideoLoadedEvent?.Invoke(adUnitId, NetworkName, NetworkData()); }
    internal static void EmitRewardedFailedToPlay(string adUnitId, string error) { OnRewardedVideoFailedToPlayEvent?.Invoke(adUnitId, error, NetworkName, NetworkData()); }
    internal static void EmitRewardedShown(string adUnitId) { OnRewardedVideoShownEvent?.Invoke(adUnitId, NetworkName, NetworkData()); }
    internal static void EmitRewardReceived(string adUnitId, string label, float amount) { OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, label, amount, NetworkName, NetworkData()); }
    internal static void EmitRewardedClosed(string adUnitId) { OnRewardedVideoClosedEvent?.Invoke(adUnitId, NetworkName, NetworkData()); }
    internal static void EmitConsentDialogLoaded() { OnConsentDialogLoadedEvent?.Invoke(); }
    internal static void EmitConsentDialogShown() { OnConsentDialogShownEvent?.Invoke(); }
}
