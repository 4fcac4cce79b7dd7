/*
 * Wraps the MoPub Android SDK behind IAdvertising, tracking banner, interstitial and rewarded
 * video state per info id and passing SDK callbacks on to registered listeners. The constructor
 * stores ad units and preload lists. Awake must run before any other call: it creates the queues,
 * state dictionaries and listener tables and subscribes to MoPub events. Start then initializes
 * the SDK. Until the SDK reports initialization, public ad calls are queued as closures and
 * replayed in order by finishSdkInitialization. Banner commands go through a separate queue that
 * pauses while a newly created banner waits for its load or fail callback. Callers pass info ids,
 * SDK callbacks deliver ad unit ids, and AdUnitIDStore maps between the two.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.mopub.common;
using com.mopub.common.GoogleEEA;
using com.adjust.sdk.mopub;
using DG.Tweening;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Logger;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.DataPolicy;

namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// All ad state lives in per-instance fields. The four state dictionaries are keyed by the
    /// infoId stored on the resolved AdUnitInfo, not by the raw string a caller passed.
    /// </summary>
    public class MoPubAdapter : IAdvertising
    {
        private AdUtility _adUtility;
        private AdUnitIDStore _adUnitIdStore;
        private bool _adsEnabled = true;
        private bool _bannerVisible = false;
        /// <summary>
        /// Stays null until Awake runs. A missing key reads as not loaded everywhere it is checked.
        /// </summary>
        private Dictionary<string, bool> _interstitialLoaded = null;
        private Dictionary<string, bool> _rewardedVideoLoaded = null;
        /// <summary>
        /// Guards against a second request while one is pending. The Prepare methods set it to
        /// true, and the loaded and failed callbacks set it back to false.
        /// </summary>
        private Dictionary<string, bool> _interstitialLoading = null;
        private Dictionary<string, bool> _rewardedVideoLoading = null;
        /// <summary>
        /// True from CreateMoPubBanner until DestroyMoPubBanner. While it is true, a new create
        /// only logs, so a banner for a different ActiveBannerType is created only after
        /// DestroyBanner.
        /// </summary>
        private bool _bannerExists = false;
        /// <summary>
        /// Set when a banner is created and cleared by BannerReady or BannerFailed. While it is
        /// set, DequeueBannerOperation leaves queued commands waiting.
        /// </summary>
        private bool  _bannerLock  = false;
        private Queue<Action> _bannerCommandQueue = null;
        /// <summary>
        /// Read only in CreateMoPubBanner, so SetBannerPosition affects only banners created
        /// afterwards.
        /// </summary>
        private MoPubBase.AdPosition bannerPosition = MoPubBase.AdPosition.TopCenter;
        private LogWriter _logWriter = GGLogger.GetLogWriter("BrataRen.MoPub.Adapter");

        /* MoPub Manager */
        private MoPubManager manager;

        /* Interstitial preloading */
        private string[] _interstitialsToPreload;
        /// <summary>
        /// Set in ShowInterstitial and cleared in InterstitialDismissed. It lets the
        /// HideBannerWhenInterstitialShown setter react to an interstitial that is already on
        /// screen.
        /// </summary>
        private bool _isInterstitialShown = false;
        private bool _rewardedVideosEnabled;
        /// <summary>
        /// Switched on once by EnableRewardedVideo and never reset here. While it is false,
        /// rewarded prepare and show calls report failure through OnRewardedVideoFailed.
        /// </summary>
        public bool RewardedVideosInitialized { get; private set; }
        private string[] _rewardedVideosToPreload;
        /// <summary>
        /// Info id used by banner create, show, hide and destroy and by IsBannerShown. Each queued
        /// banner command resolves it when it runs, not when it is queued.
        /// </summary>
        public string ActiveBannerType { get; set; }
        private bool _hideBannerWhenInterstitialShown = false;
        public bool HideBannerWhenInterstitialShown
        {
            get { return _hideBannerWhenInterstitialShown; }
            set
            {
                // Turning this off leaves the current banner alone. Turning it on while an
                // interstitial is up hides the banner right away and marks it to be reshown when
                // the interstitial is dismissed.
                _hideBannerWhenInterstitialShown = value;
                if (value)
                {
                    // If instantly hide for interstital when this is set to true
                    if (_isInterstitialShown)
                    {
                        HideBanner();
                        // The flag is set after HideBanner because HideMoPubBanner clears it when
                        // it runs. When the hide runs immediately, the flag therefore ends up
                        // true.
                        _bannerHiddenForInterstitial = true;
                    }
                }
            }
        }
        /// <summary>
        /// Marks a banner hidden to make room for an interstitial. InterstitialDismissed consumes
        /// it and schedules a banner reshow one second later.
        /// </summary>
        private bool _bannerHiddenForInterstitial = false;

        private bool _waitForSDKInitializingForConsent = false;
        /// <summary>
        /// Set only by finishSdkInitialization. Before that, every public ad command is deferred to
        /// _lateCommandQueue.
        /// </summary>
        private bool _sdkReady = false;
        /// <summary>
        /// Holds closures for calls made before the SDK was ready. They are replayed in FIFO order
        /// once it is.
        /// </summary>
        private Queue<Action> _lateCommandQueue;

        /// <summary>
        /// There is one reload flag per ad type, not per info id. The most recent Show call decides
        /// whether the next dismissed ad of that type is reloaded.
        /// </summary>
        private bool _loadRewardedVideoOnDismissed = false;
        private bool _loadInterstitialOnDismissed = false;

        /// <summary>
        /// Persistent listeners for each event, kept unique and invoked on every fire.
        /// </summary>
        private Dictionary<AdEvent, List<Action<AdEvent, AdEventData>>> _listeners;
        /// <summary>
        /// Single-fire listeners, drained the next time their event fires. RemoveListener searches
        /// only _listeners, so a queued single-fire callback leaves only by firing or through
        /// ResetListeners.
        /// </summary>
        private Dictionary<AdEvent, Queue<Action<AdEvent, AdEventData>>> _oneTimeListeners;

        /// <summary>
        /// Only stores configuration. Nothing here touches the SDK, queues or dictionaries, so
        /// Awake and Start must follow before ad calls are made. Null preload arrays leave the
        /// fields null, and finishSdkInitialization treats that as nothing to preload.
        /// </summary>
        public MoPubAdapter(
            List<AdUnitInfo> adUnitIds,
            string defaultBannerInfoId,
            bool usingRewardedVideo,
            string[] interstitialsToPreload = null,
            string[] rewardedVideosToPreload = null,
            bool testMode = false,
            List<AdUnitInfo> customTestIdList = null,
            bool hideBannerWhenInterstitialShown = false
            )
        {
            // Turns off stack traces for LogType.Log messages across the whole application, which
            // affects every Debug log, not only this adapter's.
            Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);

            _adUtility = new AdUtility();

            _adUnitIdStore = new AdUnitIDStore(adUnitIds, testMode);

            ActiveBannerType = defaultBannerInfoId;

            if (interstitialsToPreload != null)
            {
                _interstitialsToPreload = interstitialsToPreload;
            }

            if (rewardedVideosToPreload != null)
            {
                _rewardedVideosToPreload = rewardedVideosToPreload;
            }

            _rewardedVideosEnabled = usingRewardedVideo;

            // The custom test ids apply here only when testMode is set at construction. Otherwise
            // the list is ignored, though SetCustomTestModeIdList can still install it later.
            if (customTestIdList != null && testMode)
            {
                _adUnitIdStore.SetCustomTestModeIdList(customTestIdList);
            }

            // Goes through the property setter. No interstitial can be showing yet, so this only
            // stores the flag.
            HideBannerWhenInterstitialShown = hideBannerWhenInterstitialShown;
        }

        /// <summary>
        /// Creates every queue, dictionary and listener table. A public ad call made before this
        /// would reach a null field. MoPub events are subscribed here, before Start calls
        /// InitializeSdk, so OnSdkInitialized is already attached when the SDK reports back.
        /// </summary>
        public void Awake()
        {
            _bannerCommandQueue = new Queue<Action>();
            _lateCommandQueue = new Queue<Action>();

            _interstitialLoaded = new Dictionary<string, bool>();
            _rewardedVideoLoaded = new Dictionary<string, bool>();

            _interstitialLoading = new Dictionary<string, bool>();
            _rewardedVideoLoading = new Dictionary<string, bool>();


            SubscribeToListeners();
            // Runs after subscription and before any MoPub callback can fire. Calling it again
            // later throws away every registered listener.
            ResetListeners();

            _logWriter.Debug("MoPub Adapter awake!");
        }

        public void Start()
        {
            // Begins SDK initialization. Setup completes later in OnSdkInitialized.
            LoadMoPubPlugins();
        }

        /// <summary>
        /// Override test id's. This list should have the same amount of ad unit's that you've provided on the previous SetAdUnitlist.
        /// </summary>
        /// <param name="testModeIdList"></param>
        public void SetCustomTestModeIdList(List<AdUnitInfo> testModeIdList)
        {
            _adUnitIdStore.SetCustomTestModeIdList(testModeIdList);
        }

        public void RestoreTestModeIdList()
        {
            _adUnitIdStore.RestoreTestModeIdList();
        }

        /// <summary>
        /// Detaches exactly the handlers SubscribeToListeners attached, pairing each += with a -=.
        /// Queues, state, listeners and any existing banner are left as they are.
        /// </summary>
        public void Destroy()
        {
            EventDispatcher.RemoveEventListener("gdpr-consent-change", OnConsentStatusChanged);
            // Remove MoPub Listeners
            MoPubManager.OnSdkInitalizedEvent -= OnSdkInitialized;

            // Banner Events
            MoPubManager.OnAdLoadedEvent -= BannerReady;
            MoPubManager.OnAdFailedEvent -= BannerFailed;
            MoPubManager.OnAdCollapsedEvent -= BannerCollapsed;
            MoPubManager.OnAdClickedEvent -= BannerClicked;
            MoPubManager.OnAdExpandedEvent -= BannerClicked;
            MoPubManager.OnBannerVisibilityChangedEvent -= BannerVisibilityChanged;

            // Interstitial Events
            MoPubManager.OnInterstitialLoadedEvent -= InterstitialReady;
            MoPubManager.OnInterstitialDismissedEvent -= InterstitialDismissed;
            MoPubManager.OnInterstitialFailedEvent -= InterstitialFailed;
            MoPubManager.OnInterstitialShownEvent -= InterstitialShown;
            MoPubManager.OnInterstitialExpiredEvent -= InterstitialExpired;
            MoPubManager.OnInterstitialClickedEvent -= InterstitialClicked;

            // Rewarded Video Events
            MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlay;
            MoPubManager.OnRewardedVideoFailedEvent -= OnRewardedVideoFailed;
            MoPubManager.OnRewardedVideoLoadedEvent -= OnRewardedVideoReady;
            MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosed;
            MoPubManager.OnRewardedVideoShownEvent -= OnRewardedVideoShown;
            MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedReward;
            MoPubManager.OnRewardedVideoExpiredEvent -= OnRewardedExpired;
        }

        private void SubscribeToListeners()
        {
            // Attach MoPub Listeners
            EventDispatcher.AddEventListener("gdpr-consent-change", OnConsentStatusChanged, false);
            MoPubManager.OnSdkInitalizedEvent += OnSdkInitialized;

            // Banner Events
            MoPubManager.OnAdLoadedEvent += BannerReady;
            MoPubManager.OnAdFailedEvent += BannerFailed;
            MoPubManager.OnAdCollapsedEvent += BannerCollapsed;
            MoPubManager.OnAdClickedEvent += BannerClicked;
            // The expanded event is routed to BannerClicked, so an expansion is tracked as a click
            // and fires BANNER_CLICKED.
            MoPubManager.OnAdExpandedEvent += BannerClicked;
            MoPubManager.OnBannerVisibilityChangedEvent += BannerVisibilityChanged;

            // Interstitial Events
            MoPubManager.OnInterstitialLoadedEvent += InterstitialReady;
            MoPubManager.OnInterstitialDismissedEvent += InterstitialDismissed;
            MoPubManager.OnInterstitialFailedEvent += InterstitialFailed;
            MoPubManager.OnInterstitialShownEvent += InterstitialShown;
            MoPubManager.OnInterstitialExpiredEvent += InterstitialExpired;
            MoPubManager.OnInterstitialClickedEvent += InterstitialClicked;

            // Rewarded Video Events
            MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlay;
            MoPubManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailed;
            MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoReady;
            MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosed;
            MoPubManager.OnRewardedVideoShownEvent += OnRewardedVideoShown;
            MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;
            MoPubManager.OnRewardedVideoExpiredEvent += OnRewardedExpired;
        }

        /// <summary>
        /// Each array comes from the store, so the result depends on its current test mode. The ids
        /// read here are used once. Later changes to TestMode or the id lists do not re-register
        /// plugins.
        /// </summary>
        private void LoadMoPubPlugins()
        {
            // Load plugins for all
            string[] bannerUnits = _adUnitIdStore.GetAllAdUnitIds(AdType.BANNER);
            string[] interstitialUnits = _adUnitIdStore.GetAllAdUnitIds(AdType.INTERSTITIAL);
            string[] rewardedUnits = _adUnitIdStore.GetAllAdUnitIds(AdType.REWARDED_VIDEO);

            // The SDK is initialized with the first banner unit, else the first interstitial unit,
            // else the first rewarded unit, else an empty string. For example, with no banners and
            // interstitial units ["A","B"], it passes "A".
            MoPubAndroid.InitializeSdk(bannerUnits.Length > 0 ? bannerUnits[0] : interstitialUnits.Length > 0 ? interstitialUnits[0] : rewardedUnits.Length > 0? rewardedUnits[0] : string.Empty);

            if (bannerUnits.Length > 0)
            {
                MoPubAndroid.LoadBannerPluginsForAdUnits(bannerUnits);
                _logWriter.Debug("Loading Banner Plugins with " + bannerUnits.Length + " ad unit id.");
            }

            if (interstitialUnits.Length > 0)
            {
                MoPubAndroid.LoadInterstitialPluginsForAdUnits(interstitialUnits);
                _logWriter.Debug("Loading Interstitial Plugins with " + interstitialUnits.Length + " ad unit id.");
            }

            if (rewardedUnits.Length > 0)
            {
                MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(rewardedUnits);
                _logWriter.Debug("Loading Rewarded Video Plugins with " + rewardedUnits.Length + " ad unit id.");
            }

            _logWriter.Debug("MoPub Plugins loaded.");
        }

        /// <summary>
        /// Consent reaches MoPub only through notifyConsentStatusChange when the SDK initializes. A
        /// change raised later through this event is not passed on by this handler.
        /// </summary>
        private void OnConsentStatusChanged(string eventtype, Dictionary<string, object> eventpayload)
        {
            // Nothing to do with this right now
        }

        /// <summary>
        /// Resolves an info id to its AdUnitInfo and returns null for unknown ids. The warning
        /// needs both a null result and found being false, so a registered id that maps to null is
        /// returned without a warning.
        /// </summary>
        private AdUnitInfo GetAdUnitInfo(string infoId)
        {
            bool found = false;
            AdUnitInfo adUnitInfo = _adUnitIdStore.GetAdUnitInfo(infoId, ref found);

            if (adUnitInfo == null && found == false)
            {
                _logWriter.Warning("This Info Id (" + infoId + ") is not registered to AdUnitIDStore. Please check your code!");
            }

            return adUnitInfo;
        }

        /// <summary>
        /// Return AdInfo.infoId from adInfo parameter or parameter if adInfo is null;
        /// </summary>
        private string GetAbsoluteInfoId(string infoId)
        {
            AdUnitInfo adInfo = GetAdUnitInfo(infoId);

            // Unknown ids fall back to the caller's own string. IsInterstitialLoaded and the other
            // queries then find no key and return false instead of failing.
            return adInfo != null ? adInfo.infoId : infoId;
        }

        private void OnSdkInitialized(string adUnitId)
        {
            _logWriter.Debug("MoPub SDK Initialized.");
            // Consent is sent to MoPub before finishSdkInitialization, so every preload and
            // replayed command is issued after it.
            notifyConsentStatusChange();
            finishSdkInitialization();
        }

        private void finishSdkInitialization()
        {
            // Readiness is set first, so the Prepare calls and replayed closures below run
            // immediately instead of queueing themselves again.
            _sdkReady = true;
            _logWriter.Debug("MoPub Adapter initialized.");

            // INITIALIZED fires before any preload request. Listeners see the adapter ready but
            // with nothing loading yet.
            FireListeners(AdEvent.INITIALIZED, new AdEventData(null, null, null));

            // Preload any interstitials that need to be preloaded
            if (_interstitialsToPreload != null)
            {
                foreach (string interstitialToPreload in _interstitialsToPreload)
                {
                    PrepareInterstitial(interstitialToPreload);
                }
            }

            // Check if rewarded videos are enabled
            if (_rewardedVideosEnabled)
            {
                // Must come before the rewarded preloads, because PrepareRewardedVideo reports
                // failure while RewardedVideosInitialized is false.
                EnableRewardedVideo();

                if (_rewardedVideosToPreload != null)
                {
                    foreach (string rewardedToPreload in _rewardedVideosToPreload)
                    {
                        PrepareRewardedVideo(rewardedToPreload);
                    }
                }
            }

            if (_lateCommandQueue.Count > 0)
            {
                _logWriter.Debug("Flushing Queue for API calls.");
                // Counts down from the queue size taken at loop start, so the commands queued
                // before readiness run exactly once, in their original order. _sdkReady is already
                // true, so none of them queues itself again.
                for (int i = _lateCommandQueue.Count; i > 0; i--)
                {
                    Action a = _lateCommandQueue.Dequeue();
                    a.Invoke();
                }
            }
        }

        /// <summary>
        /// Reads consent from the IGDPRClientService found through ServiceLocator. ACCEPT is
        /// forwarded as GrantConsent and DENY as RevokeConsent. Any other status sends nothing and
        /// returns false, and OnSdkInitialized ignores the return value.
        /// </summary>
        private bool notifyConsentStatusChange()
        {
            bool bnotifiedConsent = true;
            GDPRManager gDPRManager = new GDPRManager();
            BrataRen.Framework.Services.DataPolicy.ConsentStatus gGConsentStatus = ServiceLocator.Instance.GetService<IGDPRClientService>().GetConsentStatus();
            switch(gGConsentStatus)
            {
                case BrataRen.Framework.Services.DataPolicy.ConsentStatus.ACCEPT:
                    _logWriter.Debug("Notifying MoPub for Consent as " + gGConsentStatus.ToString());
                    gDPRManager.GrantConsent();
                    break;
                case BrataRen.Framework.Services.DataPolicy.ConsentStatus.DENY:
                    _logWriter.Debug("Notifying MoPub for Consent as " + gGConsentStatus.ToString());
                    gDPRManager.RevokeConsent();
                    break;
                default:
                    bnotifiedConsent = false;
                    break;
            }
            return bnotifiedConsent;
        }

        public void EnableRewardedVideo()
        {
            if (!RewardedVideosInitialized)
            {
                _logWriter.Debug("Rewarded videos enabled!");

                // Only the first call flips the flag. Later calls just log.
                RewardedVideosInitialized = true;
            }
            else
            {
                _logWriter.Debug("Rewarded videos already enabled!");
            }
        }

        /// <summary>
        /// Requests a rewarded ad unless one is already loading for the same resolved info id.
        /// Unknown ids return after GetAdUnitInfo's warning, with no event fired. The loading flag
        /// stays true until a loaded or failed callback, so repeated calls in between are skipped.
        /// </summary>
        public void PrepareRewardedVideo(string infoId)
        {
            if (!_sdkReady)
            {
                _logWriter.Debug("SDK is not ready. PrepareRewardedVideo() Putting into queue.");
                // The closure captures the caller's unresolved infoId. It is resolved only when
                // the closure is replayed after SDK initialization.
                _lateCommandQueue.Enqueue(() =>
                {
                    PrepareRewardedVideo(infoId);
                });
                return;
            }

            AdUnitInfo adInfo = GetAdUnitInfo(infoId);

            if (adInfo == null) return;

            infoId = adInfo.infoId;

            if (!RewardedVideosInitialized)
            {
                _logWriter.Warning("Can't perform rewarded operations when rewarded videos aren't initialized!");
                // Fires REWARDED_FAILED synchronously, so a caller waiting for a load hears back
                // even though no request was made.
                OnRewardedVideoFailed(adInfo.adUnitId);
                return;
            }

            if (!_rewardedVideoLoading.ContainsKey(infoId))
            {
                // Seeds a missing key so the check below can index the dictionary without
                // throwing.
                _rewardedVideoLoading[infoId] = false;
            }

            if (!_rewardedVideoLoading[infoId])
            {
                _logWriter.Debug("Preparing rewarded video: '" + infoId + "'!");
                MoPubAndroid.RequestRewardedVideo(adInfo.adUnitId, null, null, null, 99999, 99999, null);
                _rewardedVideoLoading[infoId] = true;
            }
            else
            {
                _logWriter.Debug("Already loading rewarded video for ad unit: " + infoId + "! Skipping prepare request...");
            }
        }

        /// <summary>
        /// Asks the SDK directly instead of the local _rewardedVideoLoaded map, so it can disagree
        /// with IsRewardedVideoLoaded. It has no SDK-ready check and does not queue.
        /// </summary>
        public bool CanShowRewardedVideo(string infoId)
        {
            AdUnitInfo adInfo = GetAdUnitInfo(infoId);

            return RewardedVideosInitialized && adInfo != null && MoPubAndroid.HasRewardedVideo(adInfo.adUnitId);
        }

        /// <summary>
        /// Shows only when the local loaded map says the ad is loaded, and otherwise requests a
        /// load. Before SDK readiness, the call is deferred with its arguments. reloadAfterDismiss
        /// is stored only when a show actually happens, and OnRewardedVideoClosed reads it.
        /// </summary>
        public void ShowRewardedVideo(string infoId, bool reloadAfterDismiss = false)
        {
            if (!_sdkReady)
            {
                _logWriter.Debug("SDK is not ready. ShowRewardedVideo() Putting into queue.");
                _lateCommandQueue.Enqueue(() =>
                {
                    ShowRewardedVideo(infoId, reloadAfterDismiss);
                });
                return;
            }

            AdUnitInfo adInfo = GetAdUnitInfo(infoId);

            if (adInfo != null)
            {
                infoId = adInfo.infoId;
            
                if (!RewardedVideosInitialized)
                {
                    _logWriter.Warning("Can't perform rewarded operations when rewarded videos aren't initialized!");
                    OnRewardedVideoFailed(adInfo.adUnitId);
                    return;
                }

                if (_rewardedVideoLoaded.ContainsKey(infoId) && _rewardedVideoLoaded[infoId])
                {
                    _logWriter.Debug("Showing rewarded video: '" + infoId + "'!");
                    MoPubAndroid.ShowRewardedVideo(adInfo.adUnitId, null);
                    _loadRewardedVideoOnDismissed = reloadAfterDismiss;
                }

                // Checked separately from the branch above. After a show, the map still holds
                // true, so no reload is requested here. Loaded turns false only in the closed,
                // expired or failure callbacks.
                if (!_rewardedVideoLoaded.ContainsKey(infoId) || !_rewardedVideoLoaded[infoId])
                {
                    _logWriter.Warning("[MoPubAdapter] Can't show rewarded of type " + infoId + " as it hasn't been loaded yet, retrying the load...");
                    PrepareRewardedVideo(infoId);
                }
            }
        }

        public bool IsRewardedVideoLoaded(string infoId)
        {
            // Resolves aliases to the stored infoId so the key matches what the callbacks write.
            infoId = GetAbsoluteInfoId(infoId);

            return _rewardedVideoLoaded.ContainsKey(infoId) && _rewardedVideoLoaded[infoId];
        }

        public bool IsRewardedVideoLoading(string infoId)
        {
            infoId = GetAbsoluteInfoId(infoId);

            return _rewardedVideoLoading.ContainsKey(infoId) && _rewardedVideoLoading[infoId];
        }

        private void OnRewardedVideoReady(string adUnitId, string networkName, Dictionary<string, object> networkData)
        {
            // SDK callbacks pass ad unit ids. They are mapped back to info ids so the dictionary
            // keys match the ones the public methods use.
            AdUnitInfo adInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);

            _logWriter.Debug("Rewarded video for unit id: '" + adInfo.infoId + "' loaded and ready!");

            _rewardedVideoLoaded[adInfo.infoId] = true;
            // Clearing loading here allows the next PrepareRewardedVideo to request again after
            // this ad is used.
            _rewardedVideoLoading[adInfo.infoId] = false;

            FireListeners(AdEvent.REWARDED_LOADED, new AdEventData(adInfo, networkName, networkData));
        }

        private void OnRewardedVideoFailedToPlay(string adUnitId, string errorMessage, string networkName, Dictionary<string, object> networkData)
        {
            AdUnitInfo adInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);

            // A playback failure is sent to analytics as failedToPlay. A load failure in
            // OnRewardedVideoFailed is not tracked.
            _adUtility.TrackAdEvent("failedToPlay", adInfo.infoId, networkName, networkData);
            _logWriter.Warning("Rewarded video for unit id: '" + adInfo.infoId + "' failed to play!");

            // Both flags are cleared, so a later Prepare or Show call issues a fresh request.
            _rewardedVideoLoaded[adInfo.infoId] = false;
            _rewardedVideoLoading[adInfo.infoId] = false;

            FireListeners(AdEvent.REWARDED_FAILED_TO_PLAY, new AdEventData(adInfo, networkName, networkData));
        }

        /// <summary>
        /// Also called directly with only adUnitId when rewarded videos are not initialized.
        /// Listeners then receive null network name and data.
        /// </summary>
        private void OnRewardedVideoFailed(string adUnitId, string errorMessage = null, string networkName = null, Dictionary<string, object> networkData = null)
        {
            AdUnitInfo adInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);

            _logWriter.Debug("Rewarded video for unit id: '" + adInfo.infoId + "' failed!");

            _rewardedVideoLoaded[adInfo.infoId] = false;
            _rewardedVideoLoading[adInfo.infoId] = false;

            FireListeners(AdEvent.REWARDED_FAILED, new AdEventData(adInfo, networkName, networkData));
        }

        private void OnRewardedVideoReceivedReward(string adUnitId, string currencyType, float amount, string networkName, Dictionary<string, object> networkData)
        {
            AdUnitInfo adInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);

            _logWriter.Debug("Rewarded video for unit id: '" + adInfo.infoId + "' returned a reward!");

            // The reward reaches listeners only. Loaded and loading flags are unchanged, and
            // loaded clears when the close callback arrives.
            FireListeners(AdEvent.REWARDED_REWARD_RECEIVED, new RewardReceivedEventData(adInfo, networkName, networkData, currencyType, amount));
        }

        private void OnRewardedVideoClosed(string adUnitId, string networkName, Dictionary<string, object> networkData)
        {
            AdUnitInfo adInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);

            _logWriter.Debug("Rewarded video for unit id: '" + adInfo.infoId + "' closed!");

            // Only loaded is cleared. Loading was already cleared when the ad became ready.
            _rewardedVideoLoaded[adInfo.infoId] = false;

            FireListeners(AdEvent.REWARDED_DISMISSED, new AdEventData(adInfo, networkName, networkData));

            if (_loadRewardedVideoOnDismissed)
            {
                // The reload waits one second on a coroutine hosted through SceneAttachment. The
                // reload flag is reset only inside the delayed action, after the prepare has been
                // issued.
                SceneAttachment.AttachCoroutine(DelayedCall(1f, () => {
                    PrepareRewardedVideo(adInfo.infoId);
                    _loadRewardedVideoOnDismissed = false;
                }));
            }
        }

        /// <summary>
        /// Waits the given number of seconds using Unity's scaled time, then runs the action. It
        /// needs a host such as SceneAttachment to run as a coroutine.
        /// </summary>
        private IEnumerator DelayedCall(float time, Action executeAction)
        {
            yield return new WaitForSeconds(time);
            executeAction();
        }

        private void OnRewardedVideoShown(string adUnitId, string networkName, Dictionary<string, object> networkData)
        {
            AdUnitInfo adInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);

            _logWriter.Debug("Rewarded video shown for unit id: '" + adInfo.adUnitId + "'");

            // Rewarded impressions are tracked when the show callback arrives, not when
            // ShowRewardedVideo is called.
            _adUtility.TrackAdEvent("impression", adInfo.infoId, networkName, networkData);

            FireListeners(AdEvent.REWARDED_SHOWN, new AdEventData(adInfo, networkName, networkData));
        }

        private void OnRewardedExpired(string adUnitId, string networkName, Dictionary<string, object> networkData)
        {
            AdUnitInfo adInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);

            _adUtility.TrackAdEvent("expire", adInfo.infoId, networkName, networkData);
            _logWriter.Debug("Rewarded of type: " + adInfo.infoId + " expired!");

            // Expiry clears loaded and immediately requests a new ad before notifying listeners.
            // REWARDED_EXPIRED handlers normally already see IsRewardedVideoLoading return true.
            _rewardedVideoLoaded[adInfo.infoId] = false;

            PrepareRewardedVideo(adInfo.infoId);

            FireListeners(AdEvent.REWARDED_EXPIRED, new AdErrorEventData(adInfo, networkName, networkData, null));
        }

        /// <summary>
        /// Queues a create followed by a show. When no banner exists, the create sets _bannerLock,
        /// so the show waits for BannerReady or BannerFailed. When a banner already exists, the
        /// create only logs and the show runs at once. With ads disabled, nothing is queued.
        /// </summary>
        public void ShowBanner()
        {
            if (!_sdkReady)
            {
                _logWriter.Debug("SDK is not ready. ShowBanner() Putting into queue.");
                _lateCommandQueue.Enqueue(() =>
                {
                    ShowBanner();
                });
                return;
            }

            if (_adsEnabled)
            {
                _bannerCommandQueue.Enqueue(CreateMoPubBanner);
                _bannerCommandQueue.Enqueue(ShowMoPubBanner);
                DequeueBannerOperation();

            }
        }

        /// <summary>
        /// Runs whatever _adsEnabled is. The hide waits behind any create still pending on the
        /// lock.
        /// </summary>
        public void HideBanner()
        {
            if (!_sdkReady)
            {
                _logWriter.Debug("SDK is not ready. HideBanner() Putting into queue.");
                _lateCommandQueue.Enqueue(() =>
                {
                    HideBanner();
                });
                return;
            }

            _bannerCommandQueue.Enqueue(HideMoPubBanner);
            DequeueBannerOperation();
        }

        public void DestroyBanner()
        {
            if (!_sdkReady)
            {
                _logWriter.Debug("SDK is not ready. DestroyBanner() Putting into queue.");
                _lateCommandQueue.Enqueue(() =>
                {
                    DestroyBanner();
                });
                return;
            }

            // The hide is queued before the destroy, so _bannerVisible and the interstitial flag
            // are reset first.
            _bannerCommandQueue.Enqueue(HideMoPubBanner);
            _bannerCommandQueue.Enqueue(DestroyMoPubBanner);
            DequeueBannerOperation();
        }

        /// <summary>
        /// Asks the SDK about the current ActiveBannerType rather than reading _bannerVisible. It
        /// returns false for an unregistered type and is never deferred before SDK readiness.
        /// </summary>
        public bool IsBannerShown()
        {
            AdUnitInfo adInfo = GetAdUnitInfo(ActiveBannerType);

            if (adInfo == null) return false;

            return MoPubAndroid.IsBannerShown(adInfo.adUnitId);
        }

        /// <summary>
        /// Maps each framework position onto the MoPub position of the same name. Unmapped values
        /// fall back to TopLeft, while the field itself starts at TopCenter.
        /// </summary>
        public void SetBannerPosition(BannerPosition bannerPosition)
        {
            switch (bannerPosition)
            {
                case BannerPosition.TopLeft:
                    this.bannerPosition = MoPubBase.AdPosition.TopLeft;
                    break;
                case BannerPosition.TopCenter:
                    this.bannerPosition = MoPubBase.AdPosition.TopCenter;
                    break;
                case BannerPosition.TopRight:
                    this.bannerPosition = MoPubBase.AdPosition.TopRight;
                    break;
                case BannerPosition.Centered:
                    this.bannerPosition = MoPubBase.AdPosition.Centered;
                    break;
                case BannerPosition.BottomLeft:
                    this.bannerPosition = MoPubBase.AdPosition.BottomLeft;
                    break;
                case BannerPosition.BottomCenter:
                    this.bannerPosition = MoPubBase.AdPosition.BottomCenter;
                    break;
                case BannerPosition.BottomRight:
                    this.bannerPosition = MoPubBase.AdPosition.BottomRight;
                    break;
                default:
                    this.bannerPosition = MoPubBase.AdPosition.TopLeft;
                    break;
            }
        }

        /// <summary>
        /// Runs queued banner commands until the queue is empty or a command sets _bannerLock. It
        /// recurses after each command. Example: queue [Create, Show] with no banner. Create runs
        /// and locks, so Show stays queued until BannerReady or BannerFailed calls this again.
        /// </summary>
        private void DequeueBannerOperation()
        {
            if (_bannerCommandQueue != null && _bannerCommandQueue.Count > 0 && !_bannerLock)
            {
                Action a = _bannerCommandQueue.Dequeue();
                a.Invoke();
                DequeueBannerOperation();
            }
        }

        private void CreateMoPubBanner()
        {
            // A null type logs and returns without locking, so the queued show runs next straight
            // away.
            if (ActiveBannerType == null)
            {
                _logWriter.Critical("Trying to display a banner without setting the banner type! Please set MoPubAdapter.ActiveBannerType to the banner unit ID you wish to use!");
                return;
            }

            AdUnitInfo adInfo = GetAdUnitInfo(ActiveBannerType);

            if (adInfo != null)
            {
                if (!_bannerExists)
                {
                    // Create MoPub Banner
                    MoPubAndroid.CreateBanner(adInfo.adUnitId, bannerPosition);
                    _bannerExists = true;
                    // Locking here holds the queued show until the SDK answers the create.
                    _bannerLock = true;
                }
                else
                {
                    _logWriter.Warning("Trying to create a banner when one already exists! Ignoring request...");
                }
            }
        }

        private void DestroyMoPubBanner()
        {
            AdUnitInfo adInfo = GetAdUnitInfo(ActiveBannerType);

            if (adInfo != null)
            {
                MoPubAndroid.DestroyBanner(adInfo.adUnitId);
                // _bannerExists is cleared only when the type resolves, so an unregistered
                // ActiveBannerType leaves the adapter believing a banner still exists.
                _bannerExists = false;
            }
        }

        private void ShowMoPubBanner()
        {
            AdUnitInfo adInfo = GetAdUnitInfo(ActiveBannerType);

            if (adInfo != null)
            {
                // Show MoPub Banner
                _bannerVisible = true;
                MoPubAndroid.ShowBanner(adInfo.adUnitId, true);
            }
        }

        private void HideMoPubBanner()
        {
            AdUnitInfo adInfo = GetAdUnitInfo(ActiveBannerType);

            if (adInfo != null)
            {
                // Hide MoPub Banner
                _bannerVisible = false;
                MoPubAndroid.ShowBanner(adInfo.adUnitId, false);
                // Any hide clears the interstitial flag, including the one issued from
                // ShowInterstitial. ShowInterstitial and the property setter set it again after
                // calling HideBanner.
                _bannerHiddenForInterstitial = false;
            }
        }

        // Event Callbacks - Banners
        private void BannerReady(string adUnitId, float width, float height, string networkName, Dictionary<string, object> networkData)
        {
            // BANNER_SHOWN fires on each load callback, before the lock is released.
            AdUnitInfo adInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);

            FireListeners(
                AdEvent.BANNER_SHOWN,
                new AdBannerShownEventData(adInfo, networkName, networkData, width, height)
                );

            // Banner lock is removed when ready - we don't care about success or fail though
            _bannerLock = false;

            // Releasing the lock first lets a ShowMoPubBanner waiting behind the create run now.
            // In the usual ShowBanner flow, _bannerVisible is therefore true by the time it is
            // checked below.
            DequeueBannerOperation();

            // Trash banner if visible not set
            if (!_bannerVisible)
            {
                _logWriter.Warning("Banner tried to be loaded. Banner wanted to be remain hidden by the developer. So gonna hide again.");
                HideBanner();
                return;
            }

            // An impression is tracked only when the banner is meant to be visible.
            _adUtility.TrackAdEvent("impression", adInfo.infoId, networkName, networkData);
        }

        private void BannerFailed(string adUnitId, string networkName, Dictionary<string, object> networkData)
        {
            _logWriter.Warning("Banner failed to load!");

            AdUnitInfo adInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);

            FireListeners(AdEvent.BANNER_FAILED, new AdErrorEventData(adInfo, networkName, networkData, null));

            // Releases the lock as BannerReady does, so queued commands go on. _bannerExists stays
            // true, so a later ShowBanner will not create again until DestroyBanner runs.
            _bannerLock = false;
            DequeueBannerOperation();
        }

        private void BannerCollapsed(string adUnitId, string networkName, Dictionary<string, object> networkData)
        {
            AdUnitInfo adInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);

            FireListeners(AdEvent.BANNER_DISMISSED, new AdEventData(adInfo, networkName, networkData));
        }

        private void BannerClicked(string adUnitId, string networkName, Dictionary<string, object> networkData)
        {
            AdUnitInfo adInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);

            // Clicks and expansions both reach this handler and are both tracked under click.
            _adUtility.TrackAdEvent("click", adInfo.infoId, networkName, networkData);
            _logWriter.Debug("Banner clicked for unit id: '" + adInfo.infoId + "' with network name: " + networkName);

            FireListeners(AdEvent.BANNER_CLICKED, new AdEventData(adInfo, networkName, networkData));
        }

        private void BannerVisibilityChanged(string adUnitId, bool visibility)
        {
            AdUnitInfo adInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);

            _logWriter.Debug("Banner visibility changed for unit id: '" + adInfo.infoId + "' with visibility: " + visibility.ToString());

            // Visibility changes go only to listeners. _bannerVisible is not updated from the SDK.
            FireListeners(AdEvent.BANNER_VISIBILITY_CHANGED, new AdEventVisibilityData(adInfo, visibility, null, null));
        }

        // MoPub API - Interstitials
        public bool CanShowInterstitial(string infoId)
        {
            // Unlike CanShowRewardedVideo, this reads the local loaded map and respects
            // _adsEnabled.
            infoId = GetAbsoluteInfoId(infoId);

            return _adsEnabled && _interstitialLoaded.ContainsKey(infoId) && _interstitialLoaded[infoId];
        }

        /// <summary>
        /// If ads are disabled but the interstitial is loaded, neither branch runs and the call
        /// does nothing. If it is not loaded, a load is requested whatever _adsEnabled is.
        /// </summary>
        public void ShowInterstitial(string infoId, bool reloadAfterDismiss = false)
        {
            if (!_sdkReady)
            {
                _logWriter.Debug("SDK is not ready. ShowInterstitial() Putting into queue.");
                _lateCommandQueue.Enqueue(() =>
                {
                    ShowInterstitial(infoId, reloadAfterDismiss);
                });
                return;
            }

            AdUnitInfo adInfo = GetAdUnitInfo(infoId);

            if (adInfo == null) return;

            infoId = adInfo.infoId;

            if (_adsEnabled && _interstitialLoaded.ContainsKey(infoId) && _interstitialLoaded[infoId])
            {
                _logWriter.Debug("Showing interstital of type: " + infoId);
                // Set before hiding the banner so the shown state is already recorded when the SDK
                // show call is made.
                _isInterstitialShown = true;

                // Hides only a banner the SDK reports as shown, and marks it so
                // InterstitialDismissed can reshow it.
                if (HideBannerWhenInterstitialShown && IsBannerShown())
                {
                    HideBanner();
                    _bannerHiddenForInterstitial = true;
                }

                MoPubAndroid.ShowInterstitialAd(adInfo.adUnitId);

                _loadInterstitialOnDismissed = reloadAfterDismiss;
            }
            else if (!_interstitialLoaded.ContainsKey(infoId) || !_interstitialLoaded[infoId])
            {
                _logWriter.Warning("Can't show interstitial of type " + infoId + " as it hasn't been loaded yet, retrying the load...");
                PrepareInterstitial(infoId);
            }
        }

        /// <summary>
        /// Requests an interstitial unless one is already loading for the same resolved info id.
        /// Unlike rewarded video, it needs no enable step and does not check _adsEnabled. Unknown
        /// ids do nothing beyond GetAdUnitInfo's warning.
        /// </summary>
        public void PrepareInterstitial(string infoId)
        {
            if (!_sdkReady)
            {
                _logWriter.Debug("SDK is not ready. PrepareInterstitial() Putting into queue.");
                _lateCommandQueue.Enqueue(() =>
                {
                    PrepareInterstitial(infoId);
                });
                return;
            }

            AdUnitInfo adInfo = GetAdUnitInfo(infoId);

            if (adInfo != null)
            {
                infoId = adInfo.infoId;

                if (!_interstitialLoading.ContainsKey(infoId))
                {
                    _interstitialLoading[infoId] = false;
                }

                if (!_interstitialLoading[infoId])
                {
                    _logWriter.Debug("Loading interstitial: " + infoId);
                    MoPubAndroid.RequestInterstitialAd(adInfo.adUnitId, string.Empty, string.Empty);
                    // Stays true until InterstitialReady or InterstitialFailed, so repeated
                    // prepares in between are skipped.
                    _interstitialLoading[infoId] = true;
                }
                else
                {
                    _logWriter.Debug("Already loading interstitial for type: " + infoId + ", skipping prepare request...");
                }
            }
        }

        /// <summary>
        /// Marks an interstitial as not loaded, but does nothing while a load is in progress. It
        /// also consumes the shared reload-on-dismiss flag and requests a new load if the last
        /// ShowInterstitial asked for one.
        /// </summary>
        public void ResetInterstitial(string infoId)
        {
            if (!_sdkReady)
            {
                _logWriter.Debug("SDK is not ready. ResetInterstitial() Putting into queue.");
                _lateCommandQueue.Enqueue(() =>
                {
                    ResetInterstitial(infoId);
                });
                return;
            }

            AdUnitInfo adInfo = GetAdUnitInfo(infoId);

            if (adInfo == null) return;

            infoId = adInfo.infoId;

            if (!_interstitialLoading.ContainsKey(infoId) || !_interstitialLoading[infoId])
            {
                _interstitialLoaded[infoId] = false;

                if (_loadInterstitialOnDismissed)
                {
                    PrepareInterstitial(adInfo.infoId);
                    _loadInterstitialOnDismissed = false;
                }
            }
        }

        public bool IsInterstitialLoaded(string infoId)
        {
            // Resolves aliases to the stored infoId before the lookup. Unknown ids report false.
            infoId = GetAbsoluteInfoId(infoId);

            return _interstitialLoaded.ContainsKey(infoId) && _interstitialLoaded[infoId];
        }

        public bool IsInterstitialLoading(string infoId)
        {
            infoId = GetAbsoluteInfoId(infoId);

            return _interstitialLoading.ContainsKey(infoId) && _interstitialLoading[infoId];
        }

        // Interstitial - Callbacks
        private void InterstitialFailed(string adUnitId, string errorMessage, string networkName, Dictionary<string, object> networkData)
        {
            // Clears both flags. No retry is made here, so the next Prepare or Show call requests
            // again.
            AdUnitInfo adInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);

            _logWriter.Warning("Failed to load interstitial of type: " + adInfo.infoId + " error: " + errorMessage);

            _interstitialLoaded[adInfo.infoId] = false;
            _interstitialLoading[adInfo.infoId] = false;

            FireListeners(
                AdEvent.INTERSTITIAL_FAILED,
                new AdErrorEventData(adInfo, networkName, networkData, errorMessage));
        }

        private void InterstitialShown(string adUnitId, string networkName, Dictionary<string, object> networkData)
        {
            AdUnitInfo adInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            // Interstitial impressions are tracked on the SDK's shown callback.
            _adUtility.TrackAdEvent("impression", adInfo.infoId, networkName, networkData);

            FireListeners(AdEvent.INTERSTITIAL_SHOWN, new AdEventData(adInfo, networkName, networkData));
        }

        private void InterstitialExpired(string adUnitId, string networkName, Dictionary<string, object> networkData)
        {
            AdUnitInfo adInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            _logWriter.Warning("Interstitial of type: " + adInfo.infoId + " expired!");

            // Clears loaded and requests a new ad before notifying listeners, much like
            // OnRewardedExpired.
            _interstitialLoaded[adInfo.infoId] = false;

            PrepareInterstitial(adInfo.infoId);

            FireListeners(
                AdEvent.INTERSTITIAL_EXPIRED,
                new AdErrorEventData(adInfo, networkName, networkData, null));
        }

        private void InterstitialDismissed(string adUnitId, string networkName, Dictionary<string, object> networkData)
        {
            // Reset before anything else, so the HideBannerWhenInterstitialShown setter no longer
            // treats an interstitial as showing.
            _isInterstitialShown = false;

            if (_bannerHiddenForInterstitial)
            {
                _bannerHiddenForInterstitial = false;

                // lets use this delayed call to reshow the last active banner 
                SceneAttachment.AttachCoroutine(DelayedCall(1f, () =>
                {
                    // The reshow runs one second later through ShowBanner. It uses whatever
                    // ActiveBannerType holds then, and ShowBanner skips it if ads were disabled in
                    // the meantime.
                    ShowBanner();
                }));
            }

            AdUnitInfo adInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);

            _logWriter.Debug("Interstitial of type " + adInfo.infoId + " dismissed!");

            _interstitialLoaded[adInfo.infoId] = false;

            if (_loadInterstitialOnDismissed)
            {
                // The reload is requested before INTERSTITIAL_DISMISSED fires, so listeners
                // already see a load in progress when a reload was requested.
                PrepareInterstitial(adInfo.infoId);
                _loadInterstitialOnDismissed = false;
            }

            FireListeners(AdEvent.INTERSTITIAL_DISMISSED, new AdEventData(adInfo, networkName, networkData));
        }

        private void InterstitialReady(string adUnitId, string networkName, Dictionary<string, object> networkData)
        {
            AdUnitInfo adInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);

            _logWriter.Debug("Interstitial of type '" + adInfo.infoId + "' loaded and ready!");

            _interstitialLoaded[adInfo.infoId] = true;
            // Clearing loading lets a later prepare go ahead once this ad is used or reset.
            _interstitialLoading[adInfo.infoId] = false;

            FireListeners(AdEvent.INTERSTITIAL_LOADED, new AdEventData(adInfo, networkName, networkData));
        }

        private void InterstitialClicked(string adUnitId, string networkName, Dictionary<string, object> networkData)
        {
            AdUnitInfo adInfo = _adUnitIdStore.GetAdUnitInfoByAdUnitId(adUnitId);
            _adUtility.TrackAdEvent("click", adInfo.infoId, networkName, networkData);

            _logWriter.Debug("Interstitial of type " + adInfo.infoId + " clicked!");

            FireListeners(AdEvent.INTERSTITIAL_CLICKED, new AdEventData(adInfo, networkName, networkData));
        }

        #region Ad Event Listeners
        /// <summary>
        /// Builds an empty list and queue for every AdEvent value, so AddListener, RemoveListener
        /// and FireListeners can index without key checks. Awake calls it, and any later call drops
        /// all registrations.
        /// </summary>
        public void ResetListeners()
        {
            _listeners = new Dictionary<AdEvent, List<Action<AdEvent, AdEventData>>>();
            _oneTimeListeners = new Dictionary<AdEvent, Queue<Action<AdEvent, AdEventData>>>();

            foreach (AdEvent eventType in Enum.GetValues(typeof(AdEvent)))
            {
                _listeners[eventType] = new List<Action<AdEvent, AdEventData>>();
                _oneTimeListeners[eventType] = new Queue<Action<AdEvent, AdEventData>>();
            }
        }

        /// <summary>
        /// The same delegate is ignored if already registered for that event and kind, compared by
        /// delegate equality. One callback can be registered both as persistent and as single-fire.
        /// </summary>
        public void AddListener(AdEvent eventType, Action<AdEvent, AdEventData> callBack, bool singleFire = false)
        {
            if (!singleFire)
            {
                if (!_listeners[eventType].Contains(callBack))
                {
                    _listeners[eventType].Add(callBack);
                }
            }
            else
            {
                if (!_oneTimeListeners[eventType].Contains(callBack))
                {
                    _oneTimeListeners[eventType].Enqueue(callBack);
                }
            }
        }

        public void RemoveListener(AdEvent eventType,  Action<AdEvent, AdEventData> callBack)
        {
            if (_listeners[eventType].Contains(callBack))
            {
                _listeners[eventType].Remove(callBack);
            }
        }

        /// <summary>
        /// Drains single-fire listeners before persistent ones. A single-fire listener added during
        /// the drain for the same event also runs in this pass, because Count is checked on each
        /// loop. Persistent listeners run over a snapshot array, so handlers can add or remove
        /// listeners without breaking the loop, and changes take effect on the next fire.
        /// </summary>
        private void FireListeners(AdEvent eventType, AdEventData eventData)
        {
            _logWriter.Debug("Firing " + eventType + " event!");
            // Trigger one time listeners first
            while (_oneTimeListeners[eventType].Count > 0)
            {
                _oneTimeListeners[eventType].Dequeue().Invoke(eventType, eventData);
            }

            foreach (var action in _listeners[eventType].ToArray())
            {
                action.Invoke(eventType, eventData);
            }
        }

        #endregion

        public void RegisterProvider(IAnalyticsService provider)
        {
            // Analytics providers receive the impression, click, expire and failedToPlay events
            // tracked through _adUtility.
            _adUtility.RegisterProvider(provider);
        }

        public void SetExtraAnalyticParameters(Dictionary<string, string> parameters)
        {
            // Passed on to _adUtility for the events it tracks.
            _adUtility.SetExtraAnalyticParameters(parameters);
        }

        /// <summary>
        /// Setting this to false does not hide a visible banner or cancel loads. It only gates
        /// ShowBanner, ShowInterstitial and CanShowInterstitial, and rewarded video calls ignore
        /// it.
        /// </summary>
        public bool AdsEnabled
        {
            get
            {
                return _adsEnabled;
            }
            set
            {
                _adsEnabled = value;
            }
        }

        /// <summary>
        /// Read and written through the store. LoadMoPubPlugins read the ad unit ids once at Start,
        /// and this setter does not call it again.
        /// </summary>
        public bool TestMode {
            get
            {
                return _adUnitIdStore.GetTestMode();
            }
            set
            {
                _adUnitIdStore.SetTestMode(value);
            }
        }
    }
}
