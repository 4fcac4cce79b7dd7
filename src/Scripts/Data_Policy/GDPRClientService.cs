/*
 * Runs the privacy-policy flow: a terms-of-service notice and an ad consent dialog at startup,
 * plus a privacy settings screen the game can open later. Start reads persisted flags and the
 * stored locales, loads a canvas prefab holding a GDPRDialogController and queues Notice and
 * Consent dialogs only when they are due. When that queue ends, or when nothing was queued,
 * completeProcess sends pending acceptance and consent to the server through the adapter and
 * dispatches a boot-complete event. Controller events go to handlers that persist answers, send
 * "gdpr_funnel" analytics, open legal pages and run the show-my-data and delete-my-data requests.
 * State persists between launches in persistenceService keys, with separate synced flags marking
 * what still has to be sent.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Context;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.DataPolicy.Localization;
using UnityEngine.SceneManagement;
using BrataRen.Framework.Services.User;
using BrataRen.Framework.Services.DataPolicy.UI;

namespace BrataRen.Framework.Services.DataPolicy
{
    public class GDPRClientService : AbstractService, IGDPRClientService
    {
        // Service Dependencies
        [ServiceDependency(typeof(IPersistencyService))]
        private readonly IPersistencyService persistenceService;

        /// <summary>
        /// Filled through the ServiceDependency attribute, as are persistenceService above and
        /// analyticsService below; Start stops early if this one or persistenceService is null, and
        /// sendGDPRClientAnalyticsEvent checks analyticsService itself.
        /// </summary>
        [ServiceDependency(typeof(IUserService))]
        private readonly IUserService userService;

        [ServiceDependency(typeof(IAnalyticsService))]
        private readonly IAnalyticsService analyticsService;

        // Settings
        private IGDPRClientAPIAdapter adapter;
        /// <summary>
        /// Start sets this from the screen size before createDialog runs, so the canvas scaler gets
        /// the matching reference resolution; if createDialog runs before Start, the Portrait
        /// default is used.
        /// </summary>
        private ScreenOrientation screenOrientation = ScreenOrientation.Portrait;
        private Coroutine timeoutListener = null;

        /// <summary>
        /// Set in Start by setConfigValuesFromContext. OverrideRollbackTimeScaleValue changes it
        /// too, but a Start that runs after an override replaces that value with the context value
        /// or 1f.
        /// </summary>
        private float rollbackTimeScale = 1f;
        /// <summary>
        /// Created once by createDialog from the canvas prefab; every dialog handler below uses it,
        /// so it must be non-null before any controller event fires.
        /// </summary>
        private GDPRDialogController dialogController;
        /// <summary>
        /// Called after the server confirms deletion of personal data, so the host game can clear
        /// its own local data; it stays null when the parameterless constructor is used.
        /// </summary>
        private GDPRClientServiceConsts.DeleteDataFromDevice onDeleteDataFromDevice = null;

        /// <summary>
        /// GameObject name used both to find an existing pause notifier and to create one, so every
        /// lookup shares a single object per scene.
        /// </summary>
        private const string APPLICATION_PAUSE_NOTIFIER_NAME = "ApplicationPauseNotifier";
        /// <summary>
        /// Cached notifier; the scene-change handler clears it so the next lookup finds or makes
        /// the notifier in the new scene.
        /// </summary>
        private ApplicationPauseNotifier applicationPauseNotifier;

        #region Locale Settings
        /// <summary>
        /// Locale stored on an earlier run. Empty means the notice has not been shown yet, and
        /// buildDialogQueue uses that to queue the Notice dialog; Start persists a new value
        /// without updating this field.
        /// </summary>
        private string originalLocale;
        /// <summary>
        /// Locale from AppSettings when Start ran, or on the last resume; IsEEAUser and
        /// buildDialogQueue judge EEA status by this value.
        /// </summary>
        private string currentLocale;
        #endregion

        /// <summary>
        /// Leaves onDeleteDataFromDevice null, so a successful data deletion calls no host
        /// callback.
        /// </summary>
        private GDPRClientService() : base(null)
        {

        }

        /// <summary>
        /// The callback lets the host game remove its own on-device data once the server deletion
        /// succeeds.
        /// </summary>
        public GDPRClientService(GDPRClientServiceConsts.DeleteDataFromDevice i_onDeleteDataFromDevice) : base(null)
        {
            this.onDeleteDataFromDevice = i_onDeleteDataFromDevice;
        }

        #region Service lifecycle methods
        /// <summary>
        /// Must run before Start and before any controller event, since it creates bjc, the log
        /// writer used throughout, and the adapter every REST call goes through.
        /// </summary>
        public void Awake()
        {
            bjc = GGLogger.GetLogWriter(typeof(GDPRClientService), false);
            this.adapter = new BrataRenGDPRClientAPIAdapter();
        }

        /// <summary>
        /// Boot entry point: decides which dialogs are due, shows them or finishes at once, then
        /// records the current locale for the next launch.
        /// </summary>
        public void Start()
        {
            // Without persistence nothing can be read or saved, so the flow stops here with no
            // dialogs and no boot-complete event.
            if (this.persistenceService == null)
            {
                bjc.Critical("Service dependency did not work");
                return;
            }
            if (this.userService == null)
            {
                bjc.Critical("Service dependency did not work");
                return;
            }
            // A square screen counts as portrait; for example 1080x1920 gives Portrait and
            // 1920x1080 gives Landscape.
            this.screenOrientation = ((float)Screen.width <= (float)Screen.height) 
                                     ? ScreenOrientation.Portrait 
                                     : ScreenOrientation.Landscape;
            var localTermsOfServiceStatus = getTermsOfServiceStatus(); // It means showed or skipped.
            var localConsentStatus = GetConsentStatus();

            // Read before any locale is written, so buildDialogQueue still sees an empty value on
            // the first launch and queues the notice.
            originalLocale = getOriginalLocale();
            currentLocale  = AppSettings.CurrentLocale;

            // Dialog text follows the device language, while EEA checks use the AppSettings
            // locale.
            Translator.SwitchTranslationViaSystemLanguage(Application.systemLanguage);
            // Loads the rollback time scale from the shared context, falling back to 1f when no
            // value is set.
            setConfigValuesFromContext();

            // Short-circuit order matters: buildDialogQueue uses dialogController, so it runs only
            // after createDialog succeeded. If the canvas cannot load, or nothing needs showing,
            // the boot completes at once; otherwise completeProcess waits for OnQueueCompleted.
            if (!this.createDialog() || !this.buildDialogQueue(localTermsOfServiceStatus, localConsentStatus, screenOrientation))
            {
                this.completeProcess();
            }
            else
            {
                // Starts showing the queued dialogs; completeProcess runs when the controller
                // reports the queue is done.
                dialogController.Dequeue();
            }

            // Stores the current locale as the original one after the queue decision. On the next
            // launch the original is no longer empty, so the notice is not queued again while the
            // terms status stays true.
            if (string.IsNullOrEmpty(originalLocale) || originalLocale != currentLocale)
                setOriginalLocale(currentLocale);

            // The last locale is sent with consent sync requests by syncConsentStatusIfNecessary.
            setLastLocale(currentLocale);
        }

        public void Destroy()
        {
        }
        #endregion

        /// <summary>
        /// Opens the privacy settings dialog, creating the canvas on first use. Returns true only
        /// when that dialog was shown; when offline it shows a connection error dialog and returns
        /// false.
        /// </summary>
        public bool ShowPrivacyPolicySettings()
        {
            // createDialog also subscribes all handlers, so a canvas created here behaves like one
            // created in Start.
            var hasDialogController = (dialogController != null) || createDialog();
            var success = false;
            if (!isInternetReachable())
            {
                if (hasDialogController)
                {
                    dialogController.ShowDialog(GDPRDialogController.DialogType.Error, new Dictionary<DialogOptions, object>()
                    {
                        { DialogOptions.CONNECTION_ERROR, true }
                    });
                }
                else
                {
                    bjc.Critical("Internet is not reachable and DialogController is not instantiating.");
                }
            }
            else if (hasDialogController)
            {
                var localConsentStatus = GetConsentStatus();
                // The skip option is offered only when consent was shown before or already
                // answered, and skipping is not forced by the context. Example: a new user with
                // NO_RESPONSE who never saw the dialog gets false here, so SKIP_CONSENT is passed
                // as true.
                var localShowSkipConsentOption = (getConsentShowedOnce() || localConsentStatus != ConsentStatus.NO_RESPONSE)
                                              && !IsConsentDialogSkippingNeeded();
                dialogController.ShowDialog(GDPRDialogController.DialogType.PrivacySettings,
                                            new Dictionary<DialogOptions, object>
                                            {
                                                { DialogOptions.SKIP_CONSENT, !localShowSkipConsentOption },
                                                { DialogOptions.CONSENT_STATUS, localConsentStatus }
                                            });
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Replaces the value loaded from context; a Start that runs afterwards reloads it from
        /// context.
        /// </summary>
        public void OverrideRollbackTimeScaleValue(float i_rollbackValue)
        {
            rollbackTimeScale = i_rollbackValue;
        }

        #region IGDPRClientService
        public ConsentStatus GetConsentStatus()
        {
            // Persisted as an int; a missing key reads as 0 cast to ConsentStatus.
            return (ConsentStatus) this.persistenceService.GetInt("data_policy_consent_status", 0);
        }

        public bool IsEEAUser()
        {
            // Uses the locale cached by Start or by the last resume, not a fresh AppSettings read.
            return Util.IsEEAUser(currentLocale);
        }

        public bool IsConsentDialogSkippingNeeded()
        {
            var skipConsentDialogSettings = Context.Context.GetInstance().GetData("GDPRClientService",
                                                                                  "GDPRSkipConsentApproval");
            // Returns false when the context entry is absent; when present it must be a boxed
            // bool, or the cast throws.
            return skipConsentDialogSettings!= null && (bool)skipConsentDialogSettings;
        }
        #endregion

        #region Application Resume Detection
        /// <summary>
        /// Return application pause notifier. 
        /// </summary>
        /// <returns>Application Pause Notifier</returns>
        private ApplicationPauseNotifier getApplicationPauseNotifier()
        {
            // Finds the notifier object by name or creates it, then adds the component only if
            // that object lacks it, so repeated calls reuse one component.
            if (applicationPauseNotifier == null)
            {
                GameObject unityObject = GameObject.Find(APPLICATION_PAUSE_NOTIFIER_NAME) ?? new GameObject(APPLICATION_PAUSE_NOTIFIER_NAME);
                applicationPauseNotifier = unityObject.GetComponent<ApplicationPauseNotifier>();
                if (applicationPauseNotifier == null) applicationPauseNotifier = unityObject.AddComponent<ApplicationPauseNotifier>();
            }

            return applicationPauseNotifier;
        }

        /// <summary>
        /// Subscribes application pause notifier to listen scene changes, and subscribe itself to listen pause/resume status. 
        /// </summary>
        private void subscribeApplicationPauseNotifier()
        {
            // A scene change may destroy the old notifier object, so the cache is dropped and the
            // handler is attached to the notifier found or created in the new scene.
            SceneManager.activeSceneChanged += (a, b) => {
                applicationPauseNotifier = null;
                getApplicationPauseNotifier().OnApplicationPauseStatus += OnApplicationPauseStatus;
            };

            // Subscribes for the scene that is active now; the lambda above covers later scenes.
            getApplicationPauseNotifier().OnApplicationPauseStatus += OnApplicationPauseStatus;
        }
        #endregion

        #region Initializer Methods

        private void setConfigValuesFromContext()
        {
            var context = BrataRen.Framework.Context.Context.GetInstance();

            // RollbackTimeScaleValue
            if (!context.ContainsData("GDPRClientService",
                                      "RollbackTimeScaleValue"))
            {
                bjc.Warning("Context has not been initialised with rollback time scale value. It will be set to 1f.");
                rollbackTimeScale = 1f;
            }
            else
            {
                // The stored object must be a boxed float, because unboxing it with a float cast
                // throws for any other type.
                rollbackTimeScale = (float)context.GetData("GDPRClientService",
                                                           "RollbackTimeScaleValue");
            }
        }

        /// <summary>
        /// Loads the canvas prefab from Resources, keeps it across scene loads, sets its scaler for
        /// the orientation, stores its controller and subscribes every handler. Returns false when
        /// the prefab cannot be loaded or instantiated, and Start then completes the boot without
        /// dialogs.
        /// </summary>
        private bool createDialog()
        {
            var mainCanvas = "GDPRCanvas";
            UnityEngine.Object canvas = null;
            // The resource loaded is "GDPRCanvas_Legacy".
            mainCanvas = mainCanvas + "_Legacy";

            // Try to find prefabs from resource folder
            if (canvas == null)
            {
                canvas = Resources.Load(mainCanvas);
            }

            if (canvas == null)
            {
                bjc.Debug($"No Resources found as {mainCanvas}");
                return false;
            }

            // The as-cast returns null when the loaded asset is not a GameObject, which the next
            // check reports as a failure.
            var canvasGO = UnityEngine.Object.Instantiate(canvas) as GameObject;

            if (canvasGO == null)
            {
                bjc.Debug($"Cannot instantiate {mainCanvas} object.");
                return false;
            }
            // Keeps the dialogs and their controller alive when scenes change, since the handlers
            // stay bound to this controller.
            UnityEngine.Object.DontDestroyOnLoad(canvasGO);

            //  INIT CANVAS SCALER
            var canvasScaler = canvasGO.GetComponentInChildren<UnityEngine.UI.CanvasScaler>();
            // Portrait uses 1080x1920 and landscape 1920x1080, matching the orientation taken in
            // Start.
            var referenceResolution = screenOrientation != ScreenOrientation.Landscape
                                                         ? new Vector2(1080f, 1920f)
                                                         : new Vector2(1920f, 1080f);
            canvasScaler.referenceResolution = referenceResolution;

            // GET DIALOG CONTROLLER
            this.dialogController = canvasGO.GetComponent<GDPRDialogController>();

            // Try to find event system
            if (GameObject.Find("EventSystem") == null)
            {
                // UI clicks need an EventSystem; when none named "EventSystem" is found, a prefab
                // of that name is loaded from Resources, and failure is only logged, leaving the
                // dialogs visible but not interactive.
                var eventSystemInstantiated = false;
                var prefab = Resources.Load("EventSystem");
                if (prefab != null)
                {
                    eventSystemInstantiated = UnityEngine.Object.Instantiate(prefab) != null;
                }

                if (!eventSystemInstantiated)
                {
                    bjc.Critical("EventSystem is not exists in scene & we can't load our prefabbed EventSystem. UI won't be interactive.");
                }
            }

            //  INIT DIALOG CONTROLLER EVENTS
            this.subsribeToDialogEvents();
            // Handlers are subscribed before Start calls Dequeue, so the first dialog's events are
            // not missed.
            return true;
        }

        /// <summary>
        /// Queues a Notice and/or Consent dialog on the controller and returns whether anything was
        /// queued; returning false tells the caller to finish without showing dialogs.
        /// </summary>
        private bool buildDialogQueue(bool localTermsOfServiceStatus,
                                      ConsentStatus localConsentStatus,
                                      ScreenOrientation screenOrientation)
        {

            // TERMS OF SERVICE
            var showTos = localTermsOfServiceStatus && string.IsNullOrEmpty(originalLocale);
            // With the default terms status true, both flags depend only on an empty original
            // locale: on a first launch the notice is queued with showTos true. If the terms
            // status were false, the notice is queued with showTos false whatever the locale.
            var showNoticeSkipTos = !localTermsOfServiceStatus || (string.IsNullOrEmpty(originalLocale));
            // Is Consent should be checked
            var showConsent = false;
            var localizationShowConsent = false;

            // Consent is considered only for users whose cached locale counts as EEA; others never
            // get the consent dialog from this method.
            localizationShowConsent = Util.IsEEAUser(currentLocale);

            //  Consent Status
            if (localizationShowConsent)
            {
                var firstTime       = localConsentStatus == ConsentStatus.NO_RESPONSE;
                var showConsentOnce = getConsentShowedOnce();

                // Computed before the OR below, so a changed ad network list can bring the dialog
                // back even for a user who already answered.
                var isEEAConsentNeeded = isAdNetworksChanged();

                // Example: NO_RESPONSE, never shown, list unchanged gives true; DENY with an
                // unchanged list gives false; DENY with a changed list gives true.
                showConsent = (firstTime && !showConsentOnce) || isEEAConsentNeeded;
                bjc.Debug("Consent Visibility Status Detection for EEA User: " + showConsent 
                          + " (First Time = " + firstTime + ", Showed Once = " + showConsentOnce 
                          + "), Is Ad Network List Changed : " + isEEAConsentNeeded);
            }

            // A context flag can suppress the consent dialog even when every check above asks for
            // it.
            showConsent = showConsent && !IsConsentDialogSkippingNeeded();

            // The notice is queued before consent, so it shows first.
            if (showNoticeSkipTos || showConsent)
            {
                var queue = dialogController.BuildQueue();
                if (showNoticeSkipTos)
                {
                    queue.Add(GDPRDialogController.DialogType.Notice, new Dictionary<DialogOptions, object>
                    {
                        { DialogOptions.EXISTING_PLAYER_FIRST_TIME_AFTER_WELLEZO, showTos }
                    }, null);
                    if (showTos)
                    {
                        // Marks the terms acceptance as unsent, so completeProcess sends AcceptToS
                        // after the queue ends.
                        this.setTermsOfServiceStatusSynced(false);
                    }
                }
                if (showConsent)
                {
                    // Consent shown from the boot queue offers explicit allow and deny buttons.
                    queue.Add(GDPRDialogController.DialogType.Consent, new Dictionary<DialogOptions, object>
                    {
                        { DialogOptions.SHOW_WITH_ALLOW_DENY, true }
                    }, null);
                }
                return true;
            }
            return false;
        }

        #endregion

        #region Internal Management
        /// <summary>
        /// Ends the boot flow: sends pending acceptance and consent while online, subscribes to
        /// resume when consent is still open, and dispatches the boot-complete event with the
        /// current consent status.
        /// </summary>
        private void completeProcess()
        {
            // Unsubscribes itself, so a later queue, such as one built on resume, does not rerun
            // the boot completion.
            if (this.dialogController != null)
                this.dialogController.OnQueueCompleted -= completeProcess;

            // Check any network problems
            if (isInternetReachable())
            {
                // Sync TOS
                if (!isTermsOfServiceStatusSynced())
                {
                    // Only reached while the terms sync flag is false; a failed call leaves it
                    // false, so a later completeProcess sends it again.
                    var request = new AcceptToSRESTRequest
                    {
                        AppID = GGApp.AppID,
                        AppVersion = GGApp.AppVersion,
                        Header = null,
                        Platform = GGApp.PlatformStr,
                        SDKVersion = "0.4.0",
                        UserID = userService.GetUserID(),
                        Language = Application.systemLanguage.ToString()
                    };

                    // Consent sync is chained after terms sync succeeds, so consent is never sent
                    // before the acceptance; if this request fails, consent is not sent on this
                    // pass.
                    adapter.AcceptToS(request, (GGRESTBaseResponse a, string b) => {
                        this.setTermsOfServiceStatusSynced(true);
                        this.syncConsentStatusIfNecessary();
                    }, (GGRESTErrorResponse a, string b) => {
                        bjc.Warning("AcceptToSRESTRequest sync wasn't successfull.");
                    });
                }
                else
                {
                    // Terms already synced, so only consent may still need sending.
                    this.syncConsentStatusIfNecessary();
                }
            }

            // Wait for resume even if consent dose not showed or show skip dialog activated.
            if (!getConsentShowedOnce() || GetConsentStatus() == ConsentStatus.NO_RESPONSE)
            {
                // Resume events can then detect a locale change and queue the consent dialog
                // again.
                subscribeApplicationPauseNotifier();
            }

            // Deferred through delayedCall, so listeners get the event after the current call
            // returns, with the status read at that time.
            delayedCall(0, () =>
            {
                dispatchBootCompleteEvent(GetConsentStatus());
            });
        }
        #endregion

        #region DialogController Event Handlers

        /// <summary>
        /// Records the notice as seen; the accepted value is not used, so the persisted status is
        /// set true in every case.
        /// </summary>
        private void OnTermOfServiceResult(bool accepted)
        {
            this.setTermsOfServiceStatus(true);
            this.sendGDPRClientAnalyticsEvent("tos_notice", 
                                              "accept");
        }

        /// <summary>
        /// Handles the Allow/Deny answer from the boot consent dialog; the server is updated later
        /// by completeProcess, not here.
        /// </summary>
        private void OnConsentResult(bool allowed)
        {
            var consentStatus = allowed ? ConsentStatus.ACCEPT : ConsentStatus.DENY;
            this.setConsentStatus(consentStatus);
            // Cleared so syncConsentStatusIfNecessary sends the new answer instead of treating the
            // old sync as current.
            this.setConsentStatusSynced(false);

            this.setConsentShowedOnce(true);
            // Saves the current ad network list and app version, so isAdNetworksChanged reports no
            // change until the bundled list differs.
            this.setLastReadAdNetworks();

            dispatchConsentChangedEvent(consentStatus);

            this.sendGDPRClientAnalyticsEvent("consent_notice", allowed 
                                                                ? "accept"
                                                                : "deny");
            // Flushes the answer at once, so it is kept even if the app closes before the next
            // save.
            this.persistenceService.PersistData();
        }

        /// <summary>
        /// Handles consent changed from privacy settings. Unlike the boot path, it syncs
        /// immediately, because no queue completion follows this dialog.
        /// </summary>
        private void OnConsentResultWithImmediateSync(bool changed, ConsentStatus consentStatus)
        {
            if (changed)
            {
                // The flag is cleared before the new status is stored, so the sync call below
                // cannot skip this change.
                this.setConsentStatusSynced(false);
                this.setConsentStatus(consentStatus);
                dispatchConsentChangedEvent(consentStatus);
                syncConsentStatusIfNecessary();

                this.sendGDPRClientAnalyticsEvent("change_consent_status", 
                                                  consentStatus == ConsentStatus.ACCEPT ? "consent_on" : "consent_off");
            }

            // The "ok" step is sent whether or not the status changed, so it counts every
            // confirmation of the settings dialog.
            this.sendGDPRClientAnalyticsEvent("change_consent_status", "ok");
        }

        /// <summary>
        /// Sends a "visible" funnel step for five dialog types; Error, Confirmation, Success and
        /// the other types send nothing.
        /// </summary>
        private void OnDialogShow(GDPRDialogController.DialogType dialogType)
        {
            switch (dialogType)
            {
                case GDPRDialogController.DialogType.PrivacySettings:
                    sendGDPRClientAnalyticsEvent("privacy_settings", 
                                                 "visible");
                    break;
                case GDPRDialogController.DialogType.Notice:
                    sendGDPRClientAnalyticsEvent("tos_notice", 
                                                 "visible");
                    break;
                case GDPRDialogController.DialogType.Consent:
                    sendGDPRClientAnalyticsEvent("consent_notice", 
                                                 "visible");
                    break;
                case GDPRDialogController.DialogType.ShowMyData:
                    sendGDPRClientAnalyticsEvent("show_my_data",
                                                 "visible");
                    break;
                case GDPRDialogController.DialogType.DeleteMyData:
                    sendGDPRClientAnalyticsEvent("delete_my_data",
                                                 "visible");
                    break;
            }
        }

        /// <summary>
        /// Only an explicit close of the privacy settings or error dialog is tracked; other hides
        /// send nothing.
        /// </summary>
        private void OnDialogHide(GDPRDialogController.DialogType dialogType, bool closeAction)
        {
            switch (dialogType)
            {
                case GDPRDialogController.DialogType.PrivacySettings:
                    if (closeAction)
                    {
                        sendGDPRClientAnalyticsEvent("privacy_settings", 
                                                     "close");
                    }
                    break;
                case GDPRDialogController.DialogType.Error:
                    if (closeAction)
                    {
                        sendGDPRClientAnalyticsEvent("error", 
                                                     "close");
                    }
                    break;
            }
        }

        private void OnPrivacyPolicyOpenRequest(GDPRDialogController.DialogType dialogType)
        {

            // When offline, ConnectionErrorOccured shows the error dialog instead, and no page is
            // opened.
            if (!this.ConnectionErrorOccured())
            {
                Application.OpenURL("http://m.publisher.example/privacy/policy");
            }
        }

        private void OnTermsOfServiceOpenRequest(GDPRDialogController.DialogType dialogType)
        {
            if (!this.ConnectionErrorOccured())
            {
                this.sendGDPRClientAnalyticsEvent("tos_notice", 
                                                  "terms_of_services");
                Application.OpenURL("http://m.publisher.example/legal/terms-of-service");
            }
        }

        /// <summary>
        /// Opens the same address as OnPrivacyPolicyOpenRequest, with the same offline guard.
        /// </summary>
        private void OnGramPrivacyPolicyOpenRequest(GDPRDialogController.DialogType dialogType)
        {
            if (!this.ConnectionErrorOccured())
            {
                Application.OpenURL("http://m.publisher.example/privacy/policy");
            }
        }

        private void OnLegalAdsOpenRequest(GDPRDialogController.DialogType dialogType)
        {
             if (!this.ConnectionErrorOccured())
             {
                 Application.OpenURL("https://www.publisher.example/legal/ads");
             }
        }

        /// <summary>
        /// Bound to the controller's OnDeletedDataResult; when online it sends the final funnel
        /// step and quits the app at once, so the 10-second quit timer need not run out.
        /// </summary>
        private void OnDeletedDataRequest()
        {
            if (!this.ConnectionErrorOccured())
            {
                this.sendGDPRClientAnalyticsEvent("delete_my_data", 
                                                  "ok");
                QuitApplication();
            }
        }

        /// <summary>
        /// Starts the show-my-data flow by submitting the email. Success moves to the code
        /// Confirmation dialog for that email; failure shows the Error dialog; both hide the
        /// loading overlay.
        /// </summary>
        private void OnShowMyData(string email)
        {
            if (!this.ConnectionErrorOccured())
            {
                dialogController.ShowLoading();

                var request = new ShowPersonalDataRequestRESTRequest
                {
                    AppID = GGApp.AppID,
                    AppVersion = GGApp.AppVersion,
                    Header = null,
                    Platform = GGApp.PlatformStr,
                    SDKVersion = "0.4.0",
                    UserID = userService.GetUserID(),
                    Language = Application.systemLanguage.ToString(),
                    Email = email
                };

                adapter.ShowPersonalDataRequest(request, (GGRESTBaseResponse a, string b) => {
                    dialogController.ShowDialog(GDPRDialogController.DialogType.Confirmation,
                                                new Dictionary<DialogOptions, object>
                                                {
                                                    { DialogOptions.CONFIRMATION_EMAIL, email }
                                                });
                    dialogController.HideLoading();
                }, (GGRESTErrorResponse a, string b) => {
                    dialogController.ShowDialog(GDPRDialogController.DialogType.Error);
                    dialogController.HideLoading();
                });

                // Tracked right after the request is issued, so it counts submissions whatever the
                // server replies.
                this.sendGDPRClientAnalyticsEvent("show_my_data", 
                                                  "submit_email");
            }
        }

        /// <summary>
        /// Sends the email and verification code; success shows the Success dialog, failure the
        /// Error dialog, and both hide the loading overlay.
        /// </summary>
        private void OnConfirmation(string email, string code)
        {
            if (!this.ConnectionErrorOccured())
            {
                dialogController.ShowLoading();

                var request = new VerifyEmailForShowPersonalDataRESTRequest
                {
                    AppID = GGApp.AppID,
                    AppVersion = GGApp.AppVersion,
                    Header = null,
                    Platform = GGApp.PlatformStr,
                    SDKVersion = "0.4.0",
                    UserID = userService.GetUserID(),
                    Language = Application.systemLanguage.ToString(),
                    Email = email,
                    EmailVerificationCode = code
                };

                adapter.VerifyEmailForShowPersonalData(request, (GGRESTBaseResponse a, string b) =>
                {
                    dialogController.ShowDialog(GDPRDialogController.DialogType.Success);
                    dialogController.HideLoading();
                }, (GGRESTErrorResponse a, string b) =>
                {
                    dialogController.ShowDialog(GDPRDialogController.DialogType.Error);
                    dialogController.HideLoading();
                });

                this.sendGDPRClientAnalyticsEvent("show_my_data", 
                                                  "submit_code");
            }
        }

        private void OnShowMyDataRequest()
        {
            if (!this.ConnectionErrorOccured())
            {
                // Deferred like the other dialog switches here, so the new dialog opens after the
                // current controller callback returns.
                delayedCall(0, () => {
                    dialogController.ShowDialog(GDPRDialogController.DialogType.ShowMyData);
                });
            }
        }

        /// <summary>
        /// Reopens the ShowMyData dialog; the email argument is not used.
        /// </summary>
        private void OnRequestNewCode(string email)
        {
            this.sendGDPRClientAnalyticsEvent("show_my_data", 
                                              "request_new_code");
            delayedCall(0, () => {
                dialogController.ShowDialog(GDPRDialogController.DialogType.ShowMyData);
            });
        }

        private void OnRequestCode(string email)
        {
            this.sendGDPRClientAnalyticsEvent("show_my_data",
                                              "enter_code");
            this.handleRequestCodeAction(email);
        }

        /// <summary>
        /// A null email means the user has none at hand, so the server record decides. With no
        /// stored email it asks for one, with a verified email it goes straight to Success, and
        /// otherwise it shows the Confirmation dialog for the stored address. A non-null email
        /// skips the request and goes to Confirmation.
        /// </summary>
        private void handleRequestCodeAction(string email)
        {
            if (email == null)
            {
                dialogController.ShowLoading();
                var request = new GetUserDataRESTRequest {
                    AppID = GGApp.AppID,
                    AppVersion = GGApp.AppVersion,
                    Header = null,
                    Platform = GGApp.PlatformStr,
                    SDKVersion = "0.4.0",
                    UserID = userService.GetUserID(),
                    Language = Application.systemLanguage.ToString()
                };
                // The success callback casts the base response to GetUserDataRESTResponse, so the
                // adapter must supply that type here.
                adapter.GetUserData(request, (GGRESTBaseResponse response, string b) =>
                {
                    var resp = (GetUserDataRESTResponse)response;
                    // A missing map, missing key or null value all lead to the email entry dialog
                    // with its error shown.
                    if (resp.userdata == null || resp.userdata.ContainsKey("email") == false || resp.userdata["email"] == null)
                    {
                        dialogController.ShowDialog(GDPRDialogController.DialogType.ShowMyData, new Dictionary<DialogOptions, object>
                        {
                            { DialogOptions.SHOW_ENTER_EMAIL_ERROR, true }
                        });
                        dialogController.HideLoading();
                    }
                    else
                    {
                        // The value must be a boxed bool when present; a missing key counts as
                        // unverified.
                        if (resp.userdata.ContainsKey("emailIsVerified") && (bool)resp.userdata["emailIsVerified"])
                        {
                            dialogController.ShowDialog(GDPRDialogController.DialogType.Success);
                            dialogController.HideLoading();
                            return;
                        }

                        dialogController.ShowDialog(GDPRDialogController.DialogType.Confirmation, new Dictionary<DialogOptions, object>
                        {
                            { DialogOptions.CONFIRMATION_EMAIL, resp.userdata["email"].ToString() }
                        });
                        dialogController.HideLoading();
                    }
                }, (GGRESTErrorResponse a, string b) =>
                {
                    dialogController.ShowDialog(GDPRDialogController.DialogType.Error);
                    dialogController.HideLoading();
                });
            }
            else
            {
                delayedCall(0, () => {
                    dialogController.ShowDialog(GDPRDialogController.DialogType.Confirmation, new Dictionary<DialogOptions, object>
                    {
                        { DialogOptions.CONFIRMATION_EMAIL, email }
                    });
                });
            }
        }

        /// <summary>
        /// First step of deletion: a cancel or an offline device stops here, otherwise the second
        /// confirmation dialog opens.
        /// </summary>
        private void OnDeleteDataRequest(bool confirmed)
        {
            if (!confirmed || this.ConnectionErrorOccured())
            {
                // Canceled. 
                return;
            }

            this.sendGDPRClientAnalyticsEvent("delete_my_data", 
                                              "confirm_first");

            delayedCall(0, () => {
                dialogController.ShowDialog(GDPRDialogController.DialogType.DeleteMyDataConfirmation);
            });
        }

        /// <summary>
        /// Second step: asks the server to delete personal data and, on success, resets local
        /// flags, calls the host callback, shows the DeletedData dialog and schedules a quit.
        /// </summary>
        private void OnDeleteDataConfirmedRequest(bool confirmed)
        {
            if (!confirmed || this.ConnectionErrorOccured())
            {
                // Canceled. 
                return;
            }

            dialogController.ShowLoading();
            var request = new DeletePersonalDataRequestRESTRequest
            {
                AppID = GGApp.AppID,
                AppVersion = GGApp.AppVersion,
                Header = null,
                Platform = GGApp.PlatformStr,
                SDKVersion = "0.4.0",
                UserID = userService.GetUserID(),
                Language = Application.systemLanguage.ToString()
            };

            adapter.DeletePersonalDataRequest(request, (GGRESTBaseResponse a, string b) => {
                // Resets the local answers: terms back to the default true and consent to
                // NO_RESPONSE.
                this.setTermsOfServiceStatus(true);
                this.setConsentStatus(ConsentStatus.NO_RESPONSE);
                this.sendGDPRClientAnalyticsEvent("delete_my_data", 
                                                  "confirm_second");

                if (this.onDeleteDataFromDevice != null)
                {
                    this.onDeleteDataFromDevice();
                }

                // Uses scaled time through delayedCall, so the 10-second quit timer depends on
                // Time.timeScale.
                delayedCall(10, QuitApplication);

                // The DeletedData dialog's result goes to OnDeletedDataRequest, which can quit
                // before the timer ends.
                delayedCall(0, () => {
                    dialogController.ShowDialog(GDPRDialogController.DialogType.DeletedData);
                });
            }, (GGRESTErrorResponse a, string b) => {
                dialogController.ShowDialog(GDPRDialogController.DialogType.Error);
                dialogController.HideLoading();
            });
        }
        #endregion

        #region Internal Handlers
        /// <summary>
        /// Subscribed only when consent is still open after boot; acts only on resume and only when
        /// the AppSettings locale differs from the cached one.
        /// </summary>
        private void OnApplicationPauseStatus(bool pauseStatus)
        {
            // we need to get resume event.
            if (pauseStatus)
                return;

            var curLocale = AppSettings.CurrentLocale;
            if (currentLocale != curLocale)
            {
                // The previous locale becomes the original one. Example: cached "A", now "B" gives
                // originalLocale "A" and currentLocale "B", both persisted.
                originalLocale = currentLocale;
                currentLocale  = curLocale;
                setLastLocale(currentLocale);
                setOriginalLocale(originalLocale);

                // Passing true as the terms status means the notice is queued only if the original
                // locale is still empty, so in practice this rechecks consent for the new locale.
                if (buildDialogQueue(true, GetConsentStatus(), screenOrientation))
                    dialogController.Dequeue();
            }
        }
        #endregion

        #region Event Managment
        /// <summary>
        /// Binds every controller event to its handler here; createDialog calls this once for each
        /// controller it creates.
        /// </summary>
        private void subsribeToDialogEvents()
        {
            this.dialogController.OnQueueCompleted += this.completeProcess;
            this.dialogController.OnTermOfServiceResult += this.OnTermOfServiceResult;
            this.dialogController.OnConsentResult += this.OnConsentResult;
            this.dialogController.OnShowMyData += this.OnShowMyData;
            this.dialogController.OnConfirmation += this.OnConfirmation;
            this.dialogController.OnRequestCode += this.OnRequestCode;
            this.dialogController.OnRequestNewCode += this.OnRequestNewCode;
            this.dialogController.OnShowMyDataRequest += this.OnShowMyDataRequest;
            this.dialogController.OnDeleteDataRequest += this.OnDeleteDataRequest;
            this.dialogController.OnDeleteDataConfirmedRequest += this.OnDeleteDataConfirmedRequest;
            this.dialogController.OnConsentResultWithImmediateSync += this.OnConsentResultWithImmediateSync;
            this.dialogController.OnShow += this.OnDialogShow;
            this.dialogController.OnHide += this.OnDialogHide;
            this.dialogController.OnPrivacyPolicyOpenRequest += this.OnPrivacyPolicyOpenRequest;
            this.dialogController.OnTermsOfServiceOpenRequest += this.OnTermsOfServiceOpenRequest;
            this.dialogController.OnDeletedDataResult += this.OnDeletedDataRequest;
            this.dialogController.OnGramPrivacyPolicyOpenRequest += this.OnGramPrivacyPolicyOpenRequest;
            this.dialogController.OnLegalAdsOpenRequest += this.OnLegalAdsOpenRequest;
        }

        /// <summary>
        /// Removes exactly the handlers added by subsribeToDialogEvents.
        /// </summary>
        private void unsubsribeToDialogEvents()
        {
            this.dialogController.OnQueueCompleted -= this.completeProcess;
            this.dialogController.OnTermOfServiceResult -= this.OnTermOfServiceResult;
            this.dialogController.OnConsentResult -= this.OnConsentResult;
            this.dialogController.OnShowMyData -= this.OnShowMyData;
            this.dialogController.OnConfirmation -= this.OnConfirmation;
            this.dialogController.OnRequestCode -= this.OnRequestCode;
            this.dialogController.OnRequestNewCode -= this.OnRequestNewCode;
            this.dialogController.OnShowMyDataRequest -= this.OnShowMyDataRequest;
            this.dialogController.OnDeleteDataRequest -= this.OnDeleteDataRequest;
            this.dialogController.OnDeleteDataConfirmedRequest -= this.OnDeleteDataConfirmedRequest;
            this.dialogController.OnConsentResultWithImmediateSync -= this.OnConsentResultWithImmediateSync;
            this.dialogController.OnShow -= this.OnDialogShow;
            this.dialogController.OnHide -= this.OnDialogHide;
            this.dialogController.OnPrivacyPolicyOpenRequest -= this.OnPrivacyPolicyOpenRequest;
            this.dialogController.OnTermsOfServiceOpenRequest -= this.OnTermsOfServiceOpenRequest;
            this.dialogController.OnDeletedDataResult -= this.OnDeletedDataRequest;
            this.dialogController.OnGramPrivacyPolicyOpenRequest -= this.OnGramPrivacyPolicyOpenRequest;
            this.dialogController.OnLegalAdsOpenRequest -= this.OnLegalAdsOpenRequest;
        }
        #endregion

        #region Internal helper methods

        /// <summary>
        /// Reflects only the device network state, so true does not guarantee the REST calls below
        /// succeed.
        /// </summary>
        private bool isInternetReachable()
        {
            return !NetworkReachability.NotReachable.Equals(Application.internetReachability);
        }

        /// <summary>
        /// Sends the stored consent answer to the server unless it is already marked synced. The
        /// flag is set only in a success callback, so a failure leaves the answer to be sent again
        /// by a later call.
        /// </summary>
        private void syncConsentStatusIfNecessary()
        {
            if (isConsentStatusSynced())
            {
                return;
            }

            bjc.Debug("[GDPR] Syncing Consent Status : " + GetConsentStatus());

            // Only ACCEPT and DENY are sent; any other status, such as NO_RESPONSE, sends nothing
            // and leaves the synced flag false.
            switch (GetConsentStatus())
            {
                case ConsentStatus.ACCEPT:
                    var acceptRequest = new AcceptConsentRESTRequest
                    {
                        AppID = GGApp.AppID,
                        AppVersion = GGApp.AppVersion,
                        Header = null,
                        Platform = GGApp.PlatformStr,
                        SDKVersion = "0.4.0",
                        UserID = userService.GetUserID(),
                        Language = Application.systemLanguage.ToString(),
                        Locale = getLastLocale()
                    };

                    adapter.AcceptConsent(acceptRequest, (GGRESTBaseResponse a, string b) => {
                        bjc.Debug("[GDPR] Accept Consent Sync Succeed");
                        this.setConsentStatusSynced(true);
                    }, (GGRESTErrorResponse a, string b) => {
                        bjc.Warning("AcceptConsent sync failed.");
                    });
                    break;

                case ConsentStatus.DENY:
                    var denyRequest = new DenyConsentRESTRequest
                    {
                        AppID = GGApp.AppID,
                        AppVersion = GGApp.AppVersion,
                        Header = null,
                        Platform = GGApp.PlatformStr,
                        SDKVersion = "0.4.0",
                        UserID = userService.GetUserID(),
                        Language = Application.systemLanguage.ToString(),
                        Locale = getLastLocale()
                    };

                    adapter.DenyConsent(denyRequest, (GGRESTBaseResponse a, string b) =>
                    {
                        bjc.Debug("[GDPR] Deny Consent Sync Succeed");
                        this.setConsentStatusSynced(true);
                    }, (GGRESTErrorResponse a, string b) =>
                    {
                        bjc.Warning("DenyConsent sync failed.");
                    });
                    break;
            }

        }

        /// <summary>
        /// Tells whether the bundled ad network list differs from the one recorded when consent was
        /// last given. The comparison is skipped for an app version already checked as unchanged,
        /// and a missing list resource counts as unchanged.
        /// </summary>
        private bool isAdNetworksChanged()
        {
            string lastCheckedAppID = getLastNetworkListCheckedAppVersion();
            // Example: version "1.2" was recorded and the app is still "1.2", so false is returned
            // without loading the list; after an update to "1.3" the list is compared again.
            if (!string.IsNullOrEmpty(lastCheckedAppID) && GGApp.AppVersion.Equals(lastCheckedAppID))
            {
                return false;
            }

            string lastReadAdNetworks = getLastReadAdNetworkList();

            // The resource must be a TextAsset named "NetworkList" holding JSON that AdNetworkList
            // can parse.
            TextAsset networkListAsset = Resources.Load<TextAsset>("NetworkList");
            if (networkListAsset == null)
            {
                bjc.Debug("[GDPR] Generated network list is null");
                return false;
            }

            // Nothing recorded yet, for example consent never answered, so the list counts as
            // changed.
            if (string.IsNullOrEmpty(lastReadAdNetworks))
            {
                bjc.Debug("[GDPR] Last read network list is empty");
                return true;
            }

            var lastReadAdNetworkList = JsonUtility.FromJson<AdNetworkList>(lastReadAdNetworks);
            var networkList = JsonUtility.FromJson<AdNetworkList>(networkListAsset.text);

            // The app version is recorded only on a match; a mismatch keeps the check running on
            // each launch until OnConsentResult records the new list.
            bool equals = lastReadAdNetworkList.Equals(networkList);
            if (equals)
            {
                // No need to check network list anymore until app version will be changed.
                setLastNetworkListCheckedAppVersion(GGApp.AppVersion);
            }

            return !equals;

        }

        /// <summary>
        /// Records the bundled list text and current app version as seen, making
        /// isAdNetworksChanged return false while both stay the same; a missing list resource
        /// records nothing.
        /// </summary>
        private void setLastReadAdNetworks()
        {
            TextAsset networkListAsset = Resources.Load<TextAsset>("NetworkList");
            if (networkListAsset == null)
            {
                bjc.Debug("[GDPR] Network list is null");
                return;
            }

            bjc.Debug("[GDPR] Last read ad network list saved");
            setLastReadAdNetworkList(networkListAsset.text);
            setLastNetworkListCheckedAppVersion(GGApp.AppVersion);
        }

        #endregion

        #region Persistency helper methods

        /// <summary>
        /// Sets Unity's global Time.timeScale, which also stretches the WaitForSeconds delays used
        /// by delayedCall.
        /// </summary>
        private void setTimeScale(float i_timeScale)
        {
            Time.timeScale = i_timeScale;
        }

        private void setTermsOfServiceStatus(bool i_status)
        {
            this.persistenceService.SetBool("data_policy_terms_of_services_status", i_status);
        }

        private bool getTermsOfServiceStatus()
        {
            // Defaults to true when never saved, and only true is written by the shown code.
            return this.persistenceService.GetBool("data_policy_terms_of_services_status", true);
        }

        private void setConsentStatus(ConsentStatus i_status)
        {
            this.persistenceService.SetInt("data_policy_consent_status", (int)i_status);
        }

        private void setTermsOfServiceStatusSynced(bool i_status)
        {
            this.persistenceService.SetBool("terms_of_services_status_synced", i_status);
        }

        private bool isTermsOfServiceStatusSynced()
        {
            // Defaults to false, so a fresh install sends terms acceptance on its first online
            // completeProcess.
            return this.persistenceService.GetBool("terms_of_services_status_synced", false);
        }

        private void setConsentStatusSynced(bool i_status)
        {
            this.persistenceService.SetBool("consent_status_synced", i_status);
        }

        private bool isConsentStatusSynced()
        {
            // Defaults to false, but only ACCEPT or DENY are ever sent, so a fresh NO_RESPONSE
            // user sends nothing.
            return this.persistenceService.GetBool("consent_status_synced", false);
        }

        private void setOriginalLocale(string i_locale)
        {
            this.persistenceService.SetString("data_policy_original_locale", i_locale, false);
        }

        public string getOriginalLocale()
        {
            return this.persistenceService.GetString("data_policy_original_locale");
        }

        private void setLastLocale(string i_locale)
        {
            this.persistenceService.SetString("data_policy_last_locale", i_locale, false);
        }

        public string getLastLocale()
        {
            return this.persistenceService.GetString("data_policy_last_locale");
        }

        private void setConsentShowedOnce(bool i_value)
        {
            this.persistenceService.SetBool("data_policy_consent_showed_once", i_value, false);
        }

        public bool getConsentShowedOnce()
        {
            // Defaults to false; set true only after the user answers the consent dialog.
            return this.persistenceService.GetBool("data_policy_consent_showed_once", false);
        }

        private void setLastReadAdNetworkList(string i_adNetworkListJson)
        {
            this.persistenceService.SetString("consent_last_read_ad_network_list", i_adNetworkListJson, false);
        }

        private string getLastReadAdNetworkList()
        {
            // Defaults to empty, which isAdNetworksChanged treats as a changed list.
            return this.persistenceService.GetString("consent_last_read_ad_network_list", string.Empty);
        }

        private void setLastNetworkListCheckedAppVersion(string i_appVersion)
        {
            this.persistenceService.SetString("consent_last_controlled_app_version_network_list", i_appVersion, false);
        }

        private string getLastNetworkListCheckedAppVersion()
        {
            return this.persistenceService.GetString("consent_last_controlled_app_version_network_list");
        }

        #endregion


        #region Dispatch SDK-Level Events

        /// <summary>
        /// Listeners read the consent status as an int under the key shown, along with the SDK
        /// version, so changing either key breaks them.
        /// </summary>
        private static void dispatchBootCompleteEvent(ConsentStatus i_consentStatus)
        {
            EventDispatcher.DispatchEvent("gdpr-boot-complete", new Dictionary<string, object>
            {
                { "gdpr-boot-complete-payload-concent-status", (int)i_consentStatus },
                { "sdk_version", "0.4.0" }
            });
        }

        /// <summary>
        /// Sent each time the user's consent answer is stored, with the same payload layout as the
        /// boot event under its own keys.
        /// </summary>
        private static void dispatchConsentChangedEvent(ConsentStatus i_consentStatus)
        {
            EventDispatcher.DispatchEvent("gdpr-consent-change", new Dictionary<string, object>
            {
                { "gdpr-consent-change-payload-concent-status", (int)i_consentStatus },
                { "sdk_version", "0.4.0" }
            });
        }

        #endregion


        /// <summary>
        /// Waits in real time, so the delay is not affected by Time.timeScale.
        /// </summary>
        private static IEnumerator delayedAction(float i_delay, Action i_action)
        {
            yield return new WaitForSecondsRealtime(i_delay);
            i_action();
        }

        /// <summary>
        /// Waits in scaled time; with a zero delay it only defers the action past the current call.
        /// </summary>
        private static IEnumerator delayedActionWithRegularWait(float i_delay, Action i_action)
        {
            yield return new WaitForSeconds(i_delay);
            i_action();
        }

        /// <summary>
        /// Every funnel step is tracked as "gdpr_funnel" with type, step and SDK version; with no
        /// analytics service it only logs and sends nothing.
        /// </summary>
        private void sendGDPRClientAnalyticsEvent(string i_type,
                                                  string i_step)
        {
            if (this.analyticsService == null)
            {
                this.bjc.Critical("Service dependency did not work");
                return;
            }
            this.analyticsService.TrackEvent("gdpr_funnel",
                                             new Dictionary<string, string>
                                             {
                                                 { "type", i_type },
                                                 { "step", i_step },
                                                 { "sdk_version", 
                                                   "0.4.0" }
                                             });
        }

        private void QuitApplication()
        {
            Application.Quit();
        }

        #region Unity Scene Attachment
        /// <summary>
        /// Runs the action through a scaled-time coroutine handed to SceneAttachment, so even a
        /// zero delay runs the action later, outside the current call.
        /// </summary>
        private void delayedCall(float amount, Action callback)
        {
            SceneAttachment.AttachCoroutine(delayedActionWithRegularWait(amount, callback));
        }
        #endregion


        /// <summary>
        /// Returns true when offline, so callers abort their action; the error dialog itself is
        /// deferred and shown after the caller returns.
        /// </summary>
        private bool ConnectionErrorOccured()
        {
            if (!this.isInternetReachable())
            {
                // A Notice or Consent dialog open at this moment is put back into the queue before
                // the error dialog replaces it.
                delayedCall(0, () =>
                {
                    //Player do not know Consent and Notice, dialog will be shown later again.
                    if (dialogController.CurrentDialogType == GDPRDialogController.DialogType.Notice
                       || dialogController.CurrentDialogType == GDPRDialogController.DialogType.Consent)
                        dialogController.PromoteCurrentIntoQueue();

                    dialogController.ShowDialog(GDPRDialogController.DialogType.Error, new Dictionary<DialogOptions, object>
                    {
                        { DialogOptions.CONNECTION_ERROR, true }
                    });
                });
                // Returned synchronously, before the deferred dialog change runs.
                return true;
            }
            return false;
        }
    }
}
