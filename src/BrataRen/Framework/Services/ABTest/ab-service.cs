/*
 * Runs a client-side A/B test enrolment flow at startup. Awake loads the locally persisted
 * throttle data and any current test instance. Start then either asks the server for the status of
 * the test the user is already in or, subject to a rate limit, asks the server to register the
 * user in a new test. Responses pass through register, notify-status and get-test-status handlers,
 * which persist the instance as JSON, attach or remove test and variant keys on the analytics
 * payload, and run the matching per-slug test implementation. Outcomes are reported through four
 * finish methods that set the loading flags, call the owner's callbacks and dispatch events. A
 * persisted list of test keys the client left by force, but has not yet reported, makes later
 * responses reject or clean up those tests.
 */
namespace BrataRen.Framework.Services.ABTest
{
    using System.Collections.Generic;
    using Context;
    using Newtonsoft.Json;
    using Core;
    using Core.App;
    using Core.EventSystem;
    using UnityEngine;
    using Database;
    using System;
    using User;
    using Analytics;
    using System.Text;

    /// <summary>
    /// Holds one user's A/B test state for the app session. Awake must run before Start, because
    /// Start reads the config and instance data that Awake loads. All server replies arrive through
    /// the adapter callbacks wired in the call methods below.
    /// </summary>
    public class ABTestService : AbstractService, IABTestService
    {
        /// <summary>
        /// These three dependencies are marked for injection and are never assigned here except
        /// when Destroy sets them to null. They must therefore be set before Awake, which already
        /// reads from persistenceService.
        /// </summary>
        [ServiceDependency(typeof(IPersistencyService))] private IPersistencyService persistenceService;
        [ServiceDependency(typeof(IUserService))] private IUserService userService;
        [ServiceDependency(typeof(IAnalyticsService))] private IAnalyticsService analyticsService;

        /// <summary>
        /// Maps a test slug to its client implementation. A later implementation with the same slug
        /// replaces an earlier one in readTestImplementationsFromContext.
        /// </summary>
        private readonly Dictionary<string, ITestImpl> testImplMap = new Dictionary<string, ITestImpl>();

        /// <summary>
        /// Holds the current test instance and its lazily loaded history. Persisted separately
        /// under the abconfig and abtest_history keys.
        /// </summary>
        private ABTestUserData abTestUserData;
        /// <summary>
        /// Persisted throttle timestamp plus the list of tests left by force but not yet reported.
        /// A LastRegisterCalledTimestamp of -1 means register has never been called.
        /// </summary>
        private ABTestConfigData abTestServiceConfigData;        
        private RegisterSuccessCallback onRegisterSuccessExternalHandler;
        private RegisterErrorCallback onRegisterErrorExternalHandler;
        private ExitTestCallback onExitTestExternalHandler;
        private ABTestBootFlowCompletedCallback onABTestBootFlowCompletedExternalHandler;

        private IABTestAPIAdapter adapter;

        /// <summary>
        /// True while the test and variant key providers are registered with analytics, so
        /// setABTestDataToAnalyticsPayload adds them only once until they are cleared.
        /// </summary>
        private bool analyticsPayloadSetFlag;
        /// <summary>
        /// isABTestLoading and isABTestLoaded let callers poll progress. Every finish method sets
        /// them to false and true.
        /// </summary>
        private bool isABTestLoading;
        private bool isABTestLoaded;

        /// <summary>
        /// Private, so the service can only be built with all four callbacks through the public
        /// constructor.
        /// </summary>
        private ABTestService() : base(null)
        {
        }

        /// <summary>
        /// The owner's callbacks are the only way outcomes reach the caller besides EventDispatcher
        /// events. The constructor also passes the context definition that seeds the ctx/abservice
        /// settings.
        /// </summary>
        public ABTestService(RegisterSuccessCallback i_onRegisterSuccessCallback, RegisterErrorCallback  i_onRegisterErrorCallback, ExitTestCallback i_onExitTestCallback, ABTestBootFlowCompletedCallback i_onABTestBootFlowCompletedCallback) : base(new ABTestServiceContextDef())
        {
            this.onRegisterSuccessExternalHandler = i_onRegisterSuccessCallback;
            this.onRegisterErrorExternalHandler = i_onRegisterErrorCallback;
            this.onExitTestExternalHandler = i_onExitTestCallback;
            this.onABTestBootFlowCompletedExternalHandler = i_onABTestBootFlowCompletedCallback;

            // All four callbacks are required, because the finish methods invoke them without null
            // checks. If any is null, the constructor throws the framework exception with code
            // 10004 and this type's name.
            if (this.onRegisterSuccessExternalHandler == null || this.onRegisterErrorExternalHandler == null || this.onExitTestExternalHandler == null || this.onABTestBootFlowCompletedExternalHandler == null)
            {
                throw GGExceptionHelper.CreateException(10004, typeof(GGApp), new[]
                {
                    typeof(ABTestService).FullName
                });
            }
        }

        /// <summary>
        /// Builds the slug map, resets the flags, creates the adapter with its timeout, then loads
        /// the config before the instance data. Start depends on abTestServiceConfigData being
        /// non-null after this.
        /// </summary>
        public void Awake()
        {
            readTestImplementationsFromContext();

            this.isABTestLoading = false;            
            this.isABTestLoaded = false;

            object timeout = Context.GetInstance().GetData("ctx/abservice", "abservicetimeoutvalue");
            // The context value is used only if it is a boxed float. A double or int stored under
            // abservicetimeoutvalue fails the type test, and the default of 15 is used instead.
            float _realtimeTimeout = ((timeout != null) && (timeout is float)) ? (float)timeout : 15f;
            this.adapter = new BrataRenABTestAPIAdapter(_realtimeTimeout);

            readLocalABTestServiceConfigData();
            readLocalABTestInstanceData();
        }

        /// <summary>
        /// Three paths exist: forced disable finishes at once, an existing instance triggers a
        /// GetTestStatus check, and no instance triggers a rate-limited register call.
        /// </summary>
        public void Start()
        {
            if (!ABTestServiceConsts.Config.FORCE_DISABLE)
            {
                isABTestLoading = true;
                isABTestLoaded = false;

                if (this.abTestUserData != null && this.abTestUserData.currentInstance != null)
                {
                    bjc.Info("User is already in an AB test, skipping AB Test service \"register\" API call. [TestKey:" + this.abTestUserData.currentInstance.TestKey + " | VariantKey:" + this.abTestUserData.currentInstance.VariantKey  + "]");

                    // An already ACCEPTED test gets its keys attached before the status call
                    // returns, so analytics sent meanwhile carry them. The GetTestStatus result
                    // may later remove them again.
                    if (this.abTestUserData.currentInstance.TestInstanceStatus == "ACCEPTED")
                    {
                        setABTestDataToAnalyticsPayload();
                    }

                    this.callGetTestStatus(this.abTestUserData.currentInstance.TestKey);
                }
                else
                {
                    // Register runs when it has never been called (timestamp -1) or when at least
                    // CALL_REGISTER_TIME_RATE_LIMIT_SECONDS have passed since the last call.
                    // Otherwise the flow finishes without contacting the server.
                    if (this.abTestServiceConfigData.LastRegisterCalledTimestamp == -1 || ((TimeUtils.GetEpochTimestamp() - this.abTestServiceConfigData.LastRegisterCalledTimestamp) >= ABTestServiceConsts.Config.CALL_REGISTER_TIME_RATE_LIMIT_SECONDS))
                    {
                        bjc.Info("User is not in an AB test, calling AB Test service \"register\" API call! [SDK Test Implementaiton policy: " + EnumTestImplPolicy.WEAK + "]");
                        this.callRegister();
                    }
                    else
                    {
                        long _waitSeconds = 43200L;

                        if (this.abTestServiceConfigData.LastRegisterCalledTimestamp != -1)
                        {
                            // Remaining wait for the log message only. For example, a call made
                            // 3600 seconds ago gives 43200 - 3600 = 39600 seconds.
                            _waitSeconds = 43200L - (TimeUtils.GetEpochTimestamp() - this.abTestServiceConfigData.LastRegisterCalledTimestamp);
                        }

                        bjc.Info("AB test register call is throttled (for another " + _waitSeconds + " seconds)...");

                        this.finishSilently();
                    }
                }                
            }
            else
            {
                // Both flags end up true, both here and through finishSilently, so pollers see the
                // service as loaded even though no test was requested.
                this.isABTestLoading = true;
                this.isABTestLoaded = true;

                bjc.Info("AB test service forced to disable by the application...");

                this.finishSilently();
            }
        }

        /// <summary>
        /// Drops the references and resets the flags. The loaded user data, the config data and the
        /// slug map stay in memory.
        /// </summary>
        public void Destroy()
        {
            this.persistenceService = null;
            this.userService = null;
            this.analyticsService = null;
            this.onRegisterSuccessExternalHandler = null;
            this.onRegisterErrorExternalHandler = null;
            this.onExitTestExternalHandler = null;
            this.onABTestBootFlowCompletedExternalHandler = null;
            this.adapter = null;
            this.analyticsPayloadSetFlag = false;
            this.isABTestLoading = false;
            this.isABTestLoaded = false;
        }

        public ABTestInstanceData GetRegisteredTest()
        {
            return (this.abTestUserData != null) ? this.abTestUserData.currentInstance : null;
        }

        public bool IsInABTest()
        {
            // A test counts only if the instance has a non-empty TestKey. GetRegisteredTest, by
            // contrast, returns whatever instance is loaded, even one in ASSIGNED status.
            return (this.abTestUserData != null && this.abTestUserData.currentInstance != null && !string.IsNullOrEmpty(this.abTestUserData.currentInstance.TestKey));
        }

        public bool IsABTestLoaded()
        {
            return this.isABTestLoaded;
        }

        public bool IsABTestLoading()
        {
            return this.isABTestLoading;
        }

        /// <summary>
        /// Leaves the current test on the client side at once and reports REJECTED to the server in
        /// the background. It returns true whether or not a test was present or the server call
        /// succeeds.
        /// </summary>
        public bool ForceToExitCurrentTest()
        {
            bjc.Info("Trying to force client to exit current test...");
            
            ABTestInstanceData _currentTest = this.GetRegisteredTest();

            if (_currentTest != null)
            {
                // Add test key to forcedExitButNotNotifiedList
                bjc.Info("User found on test \"" + _currentTest.TestKey + "\"");

                NotifyStatusRequest _request = new NotifyStatusRequest(GGApp.AppID, GGApp.AppVersion, GGApp.PlatformStr, userService.GetUserID(), _currentTest.TestKey, "REJECTED", "CLIENT_FORCED_TO_REJECT");
                
                if (this.abTestServiceConfigData.ForcedExitButNotNotifiedTestKeyList == null)
                {
                    this.abTestServiceConfigData.ForcedExitButNotNotifiedTestKeyList = new List<string>();
                }

                // The key is recorded and persisted before the request goes out, so a failed or
                // lost request is still known on the next launch. There, register or notify
                // responses for that key are rejected or cleaned up. A key already in the list is
                // not sent again.
                if (!this.abTestServiceConfigData.ForcedExitButNotNotifiedTestKeyList.Contains(_currentTest.TestKey))
                {
                    this.abTestServiceConfigData.ForcedExitButNotNotifiedTestKeyList.Add(_currentTest.TestKey);
                    this.persistLocalABTestServiceConfigData();      

                    // The callbacks capture _currentTest, so they still see the key after
                    // moveCurrentTestToHistory has cleared currentInstance below.
                    this.adapter.NotifyStatus(_request, (NotifyStatusResponse i_response, string i_rawResponse) => 
                    {
                        bjc.Info("Server call for force exit current test test  \"" + _currentTest.TestKey + "\" completed with success...");

                        bool _found = false;
                        int _foundIndex = -1;

                        this.checkIfTestKeyInForcedExitButNotNotifiedTestKeyList(_currentTest.TestKey, out _found, out _foundIndex);
                        if (_found)
                        {
                            // The index comes from a fresh lookup rather than an earlier one,
                            // because other handlers may have removed entries from the list
                            // meanwhile.
                            this.abTestServiceConfigData.ForcedExitButNotNotifiedTestKeyList.RemoveAt(_foundIndex);
                            this.persistLocalABTestServiceConfigData();
                        }

                    }, (ErrorResponse i_response, string i_rawResponse) =>
                    {
                        bjc.Info("Server call for force exit current test test  \"" + _currentTest.TestKey + "\" completed with error... ["+i_rawResponse+"]");
                    });

                    // These three steps run right after the request is issued, without waiting for
                    // the reply. Analytics loses the test keys, and the instance moves to history
                    // with status REJECTED.
                    this.sendForcedToExitCurrentTestAnalyticsEvent(this.userService.GetUserID(), _currentTest.TestKey);
                    this.clearABTestDataFromAnalyticsPayload();
                    this.moveCurrentTestToHistory("REJECTED");
                }                
            }

            return true;
        }

        private void callRegister()
        {
            // Users whose install is not the first are reported as EXISTING_USER, all others as
            // NEW_USER.
            var _request = new RegisterRequest(GGApp.AppID, GGApp.AppVersion, GGApp.PlatformStr, userService.GetUserID(), (!userService.IsFirstInstall()) ? "EXISTING_USER" : "NEW_USER");
            this.adapter.Register(_request, new ABTestServiceConsts.InternalRegisterSuccessHandler(this.registerServiceSuccessHandler), new ABTestServiceConsts.InternalRegisterErrorHandler(this.registerServiceErrorHandler));
            // The timestamp is stored when the request is issued, not when it succeeds, so the
            // throttle in Start also applies after failed or unanswered calls.
            this.abTestServiceConfigData.LastRegisterCalledTimestamp = TimeUtils.GetEpochTimestamp();
            this.persistLocalABTestServiceConfigData();
        }

        private void callGetTestStatus(string i_testKey)
        {
            var _request = new GetTestStatusRequest(GGApp.AppID, GGApp.AppVersion, GGApp.PlatformStr, userService.GetUserID(), i_testKey);
            this.adapter.GetTestStatus(_request, new ABTestServiceConsts.InternalGetTestStatusSuccessHandler(this.getTestStatusServiceSuccessHandler), new ABTestServiceConsts.InternalGetTestStatusErrorHandler(this.getTestStatusServiceErrorHandler));
        }

        private void callNotifyStatus(string i_testKey, string i_testInstanceStatus, string i_rejectReason = null)
        {
            var _request = new NotifyStatusRequest(GGApp.AppID, GGApp.AppVersion, GGApp.PlatformStr, userService.GetUserID(), i_testKey, i_testInstanceStatus, i_rejectReason);
            this.adapter.NotifyStatus(_request, new ABTestServiceConsts.InternalNotifyStatusSuccessHandler(this.notifyServiceSuccessHandler), new ABTestServiceConsts.InternalNotifyStatusErrorHandler(notifyServiceErrorHandler));        
        }

        private void registerServiceSuccessHandler(RegisterResponse i_response, string i_rawMessage)
        {
            bjc.Info("Register API call returned SUCCESS. [" + i_rawMessage + "]");

            // Branches on whether an instance already exists when the reply arrives. Start only
            // calls register when there is none.
            if (this.abTestUserData.currentInstance == null)
            {
                // A reply counts as usable only with status "ok", TestData present and a non-empty
                // TestKey. Anything else ends with error 904 INVALID_JSON. A REJECTED notification
                // is still sent if a test key can be read.
                if (i_response != null && i_response.ResponseStatus == "ok" && i_response.TestData != null && !string.IsNullOrEmpty(i_response.TestData.TestKey))
                {
                    bool _found = false;
                    int _foundIndex = -1;

                    // A test the client left by force earlier is rejected again when the server
                    // offers it, so the user does not re-enter it.
                    this.checkIfTestKeyInForcedExitButNotNotifiedTestKeyList(i_response.TestData.TestKey, out _found, out _foundIndex);
                    if (_found)
                    {
                        bjc.Info("Client forced to exit registered test before, so sending REJECTED status");
                        this.callNotifyStatus(i_response.TestData.TestKey, "REJECTED", "CLIENT_FORCED_TO_REJECT");
                        this.finishWithError(906, "CLIENT_FORCED_TO_REJECT");
                        return;
                    }

                    // && binds tighter than ||, so this reads as (STRICT and the slug has a local
                    // implementation) or WEAK. Under WEAK, any test is accepted even without a
                    // matching implementation.
                    if (ABTestServiceConsts.Config.TEST_IMPLEMENTATION_POLICY == EnumTestImplPolicy.STRICT && !string.IsNullOrEmpty(i_response.TestData.TestSlug) && testImplMap.ContainsKey(i_response.TestData.TestSlug) || ABTestServiceConsts.Config.TEST_IMPLEMENTATION_POLICY == EnumTestImplPolicy.WEAK)
                    {
                        if (i_response.TestData.VariantData != null)
                        {
                            // Register time, app version and build number are stamped onto the
                            // stored instance, and these fields are persisted with it.
                            this.abTestUserData.currentInstance = i_response.TestData.Clone();
                            this.abTestUserData.currentInstance.RegisterTimestamp = TimeUtils.GetEpochTimestamp().ToString();
                            this.abTestUserData.currentInstance.RegisterAppVersion = GGApp.AppVersion;
                            this.abTestUserData.currentInstance.RegisterBuildNumber = GGApp.AppBuildNumber.ToString();

                            // A server that already marks the instance ACCEPTED completes the flow
                            // here. Otherwise the instance is kept locally as ASSIGNED and the
                            // flow waits for notifyServiceSuccessHandler to confirm ACCEPTED.
                            if (i_response.TestData.TestInstanceStatus == "ACCEPTED")
                            {
                                this.abTestUserData.currentInstance.TestInstanceStatus = i_response.TestData.TestInstanceStatus;
                                this.persistLocalCurrentABTestInstanceData();

                                this.runCurrentTestClientImplementationRegisterSuccess(this.abTestUserData.currentInstance);

                                this.setABTestDataToAnalyticsPayload();

                                this.finishWithSuccess();
                            }
                            else
                            {
                                // Persisting ASSIGNED first means that, if the notify reply is
                                // lost, the next launch sees ASSIGNED. GetTestStatus with
                                // PUBLISHED then resends ACCEPTED.
                                this.abTestUserData.currentInstance.TestInstanceStatus = "ASSIGNED";
                                this.persistLocalCurrentABTestInstanceData();

                                this.callNotifyStatus(this.abTestUserData.currentInstance.TestKey, "ACCEPTED");
                            }
                        }
                        else
                        {
                            // A test without variant data is rejected with reason INVALID_VARIANT
                            // and ends with error 905.
                            this.callNotifyStatus(i_response.TestData.TestKey, "REJECTED", "INVALID_VARIANT");
                            this.finishWithError(905, "INVALID_VARIANT");
                        }
                    }
                    else
                    {
                        this.callNotifyStatus(i_response.TestData.TestKey, "REJECTED", "NO_CLIENT_TEST_INSTANCE_IMPL");                        
                        this.finishWithError(906, "NO_CLIENT_TEST_INSTANCE_IMPL");
                    }
                }
                else
                {
                    if (i_response != null && i_response.TestData != null && !string.IsNullOrEmpty(i_response.TestData.TestKey))
                    {
                        this.callNotifyStatus(i_response.TestData.TestKey, "REJECTED", "INVALID_JSON");
                    }

                    this.finishWithError(904, "INVALID_JSON");
                }
            }
            else
            {
                // Reached when an instance already exists. The newly offered test is rejected as
                // ALREADY_IN_TEST unless it is a force-exited one, which gets
                // CLIENT_FORCED_TO_REJECT and error 906 instead.
                bool _found = false;
                int _foundIndex = -1;

                this.checkIfTestKeyInForcedExitButNotNotifiedTestKeyList(i_response.TestData.TestKey, out _found, out _foundIndex);
                if (_found)
                {
                    bjc.Info("Client forced to exit registered test before, so sending REJECTED status");
                    this.callNotifyStatus(i_response.TestData.TestKey, "REJECTED", "CLIENT_FORCED_TO_REJECT");
                    this.finishWithError(906, "CLIENT_FORCED_TO_REJECT");
                    return;
                }

                this.callNotifyStatus(i_response.TestData.TestKey, "REJECTED", "ALREADY_IN_TEST");

                // Only an ACCEPTED local instance re-attaches analytics and finishes here.
                // Otherwise the rejection's notify reply is left to finish the flow through its
                // isABTestLoaded check.
                if (this.abTestUserData.currentInstance.TestInstanceStatus == "ACCEPTED")
                {
                    this.setABTestDataToAnalyticsPayload();
                    this.finishSilently();
                }
            }
        }

        private void registerServiceErrorHandler(ErrorResponse i_response, string i_rawMessage)
        {
            bjc.Info("Register API call returned ERROR. [" + i_rawMessage + "]");
            // The server's own error code and message are passed through to the owner's error
            // callback and event.
            this.finishWithError(i_response.ErrorCode, i_response.ErrorMessage);
        }

        private void notifyServiceSuccessHandler(NotifyStatusResponse i_response, string i_rawMessage)
        {
            bjc.Info("NotifyStatus API call returned SUCCESS. [" + i_rawMessage + "]");

            // Confirms a pending ACCEPTED notification. The reply must be "ok", match the current
            // instance's key, and carry ACCEPTED, before the instance is stored as ACCEPTED and
            // the flow finishes with success.
            if (i_response != null && this.abTestUserData.currentInstance != null && 
                                i_response.ResponseStatus == "ok" && 
                                i_response.TestKey == this.abTestUserData.currentInstance.TestKey && 
                                i_response.TestInstanceStatus == "ACCEPTED")
            {
                this.abTestUserData.currentInstance.TestInstanceStatus = i_response.TestInstanceStatus;
                this.persistLocalCurrentABTestInstanceData();

                this.runCurrentTestClientImplementationRegisterSuccess(this.abTestUserData.currentInstance);

                this.setABTestDataToAnalyticsPayload();

                this.finishWithSuccess();
                return;
            }
            else if (i_response != null && i_response.TestInstanceStatus == "REJECTED")
            {
                bool _found = false;
                int _foundIndex = -1;

                this.checkIfTestKeyInForcedExitButNotNotifiedTestKeyList(i_response.TestKey, out _found, out _foundIndex);
                if (_found)
                {
                    bjc.Info("Force to exit successfully notified successfully, removing from ForcedExitButNotNotifiedTestKeyList.("+_foundIndex+")");
                    this.abTestServiceConfigData.ForcedExitButNotNotifiedTestKeyList.RemoveAt(_foundIndex);
                    this.persistLocalABTestServiceConfigData();
                }
            }

            // Notify calls often follow a finish that has already run, such as a rejection paired
            // with finishWithError. This check keeps the boot-flow-completed callback and event
            // from firing a second time.
            if (!isABTestLoaded)
            {
                this.finishSilently();
            }
        }

        private void notifyServiceErrorHandler(ErrorResponse i_response, string i_rawMessage)
        {
            bjc.Info("NotifyStatus API call returned ERROR. [" + i_rawMessage + "]");

            if (!isABTestLoaded)
            {
                this.finishSilently();
            }
        }

        /// <summary>
        /// Decides what happens to an existing test from the server's test status. The handler
        /// dereferences currentInstance, which Start only calls it with when an instance exists.
        /// </summary>
        private void getTestStatusServiceSuccessHandler(GetTestStatusResponse i_response, string i_rawMessage)
        {
            bjc.Info("GetTestStatus API call returned SUCCESS. [" + i_rawMessage + "]");

            if (i_response != null && !string.IsNullOrEmpty(i_response.TestStatus))
            {
                switch(i_response.TestStatus)
                {
                    case "PUBLISHED":
                        // A published test still only ASSIGNED locally gets ACCEPTED sent again.
                        // The notify handler then finishes the flow, so this path returns without
                        // finishing.
                        if (this.abTestUserData.currentInstance.TestInstanceStatus == "ASSIGNED")
                        {
                            this.adapter.NotifyStatus(new NotifyStatusRequest(GGApp.AppID, GGApp.AppVersion, GGApp.PlatformStr, userService.GetUserID(), this.abTestUserData.currentInstance.TestKey, "ACCEPTED", null), new ABTestServiceConsts.InternalNotifyStatusSuccessHandler(this.notifyServiceSuccessHandler), new ABTestServiceConsts.InternalNotifyStatusErrorHandler(this.notifyServiceErrorHandler));
                            return;
                        }
                        break;
                    // An aborted test or released users remove the user from the test. Analytics
                    // keys are cleared, the instance moves to history with the server status, and
                    // the flow finishes with exit test.
                    case "ABORTED":
                    case "USERS_RELEASED":
                        bjc.Info("Test this user currently in changed status to " + i_response.TestStatus + ". So releasing user \"" + this.userService.GetUserID() + "\" from test \"" + this.abTestUserData.currentInstance.TestKey + "\"");

                        this.clearABTestDataFromAnalyticsPayload();

                        // Taken before moveCurrentTestToHistory, which sets currentInstance to
                        // null, so the exit handlers still get the test's slug and key.
                        ABTestInstanceData _tmpTestInstance = this.abTestUserData.currentInstance.Clone();

                        this.moveCurrentTestToHistory(i_response.TestStatus);

                        this.finishWithExitTest(_tmpTestInstance);
                        return;
                    // Any other status keeps the test and re-attaches analytics.
                    // setABTestDataToAnalyticsPayload returns early if no instance is loaded.
                    default:
                        this.setABTestDataToAnalyticsPayload();

                        this.finishSilently();
                        return;
                }

                // Reached only through PUBLISHED when the local status is not ASSIGNED. Analytics
                // was already attached in Start if that status was ACCEPTED.
                this.finishSilently();
            }
            else
            {
                this.setABTestDataToAnalyticsPayload();

                this.finishSilently();
            }
        }

        private void getTestStatusServiceErrorHandler(ErrorResponse i_response, string i_rawMessage)
        {
            bjc.Info("GetTestStatus API call returned ERROR. [" + i_rawMessage + "]");

            // A failed status check keeps an ACCEPTED test active, and the flow finishes silently
            // without changing local data.
            if (this.abTestUserData != null && this.abTestUserData.currentInstance != null && this.abTestUserData.currentInstance.TestInstanceStatus == "ACCEPTED")
            {
                this.setABTestDataToAnalyticsPayload();
            }

            this.finishSilently();
        }

        /// <summary>
        /// The default with timestamp -1 is created first, then replaced if a persisted JSON value
        /// exists. The config is therefore non-null after this unless the stored JSON itself
        /// deserializes to null.
        /// </summary>
        private void readLocalABTestServiceConfigData()
        {
            string _persistedConfigData = this.persistenceService.GetString("sttg/abservice/config", null);

            if (this.abTestServiceConfigData == null)
            {
                this.abTestServiceConfigData = new ABTestConfigData()
                {
                    LastRegisterCalledTimestamp = -1
                    , ForcedExitButNotNotifiedTestKeyList = null
                };
            }

            if (!string.IsNullOrEmpty(_persistedConfigData))
            {
                this.abTestServiceConfigData = JsonConvert.DeserializeObject<ABTestConfigData>(_persistedConfigData);

                bjc.Info("Local persisted ab test service configuration data read [" + _persistedConfigData + "]");
            }
        }

        private void readLocalABTestInstanceData()
        {
            string _persistedCurrentInstanceData = this.persistenceService.GetString("sttg/abservice/abconfig", null);

            if (this.abTestUserData == null)
            {
                this.abTestUserData = new ABTestUserData();
            }

            // A stored value replaces currentInstance. Without one, the user data object is
            // replaced as a whole, which also drops any history held in memory.
            if (!string.IsNullOrEmpty(_persistedCurrentInstanceData))
            {
                this.abTestUserData.currentInstance = JsonConvert.DeserializeObject<ABTestInstanceData>(_persistedCurrentInstanceData);

                bjc.Info("Local persisted test instance data read [" + _persistedCurrentInstanceData + "]");
            }
            else
            {
                this.abTestUserData = new ABTestUserData();
            }
        }

        /// <summary>
        /// History is only read here, right before moveCurrentTestToHistory appends to it, so the
        /// appended list starts from what is on disk.
        /// </summary>
        private void readLocalABTestInstanceHistoryData()
        {
            string _persistedHistoryData = this.persistenceService.GetString("sttg/abservice/abtest_history", null);

            if (this.abTestUserData == null)
            {
                this.abTestUserData = new ABTestUserData();
            }

            if (!string.IsNullOrEmpty(_persistedHistoryData))
            {
                this.abTestUserData.historyData = JsonConvert.DeserializeObject<List<ABTestInstanceHistoryData>>(_persistedHistoryData);

                bjc.Info("Local persisted test instance history data read [" + _persistedHistoryData + "]");
            }
        }
        
        private void persistLocalABTestServiceConfigData()
        {
            if (this.abTestServiceConfigData != null)
            {
                string _serializedConfigData = JsonConvert.SerializeObject(this.abTestServiceConfigData);
                this.persistenceService.SetString("sttg/abservice/config", _serializedConfigData, true);

                bjc.Info("Local persisted ab test service configuration data updated [" + _serializedConfigData + "]");
            }
        }

        private void persistLocalCurrentABTestInstanceData()
        {
            if (this.abTestUserData != null)
            {
                // currentInstance may be null after moveCurrentTestToHistory. JsonConvert then
                // writes the JSON text null, which reads back as a null instance rather than an
                // empty string.
                string _serializedTestInstanceData = JsonConvert.SerializeObject(this.abTestUserData.currentInstance);
                this.persistenceService.SetString("sttg/abservice/abconfig", _serializedTestInstanceData, true);

                bjc.Info("Local persisted test instance data updated [" + _serializedTestInstanceData + "]");
            }
        }

        private void persistLocalCurrentABTestInstanceHistoryData()
        {
            // Unlike the other persist methods, this has no null check on abTestUserData. Its only
            // caller, moveCurrentTestToHistory, has already checked it.
            string _serializedHistoryData = JsonConvert.SerializeObject(this.abTestUserData.historyData);
            this.persistenceService.SetString("sttg/abservice/abtest_history", _serializedHistoryData, true);

            bjc.Info("Local persisted test instance history data updated [" + _serializedHistoryData + "]");
        }

        /// <summary>
        /// Runs the per-test code only when the instance's slug has a registered implementation.
        /// Under the WEAK policy, an accepted test may have none, and then nothing runs here.
        /// </summary>
        private void runCurrentTestClientImplementationRegisterSuccess(ABTestInstanceData i_testInstanceData)
        {
            if (!string.IsNullOrEmpty(i_testInstanceData.TestSlug) && this.testImplMap.ContainsKey(i_testInstanceData.TestSlug))
            {
                this.testImplMap[i_testInstanceData.TestSlug].RegisterSuccessHandler(i_testInstanceData);
            }
        }

        private void runCurrentTestClientImplementationExitTest(ABTestInstanceData i_testInstanceData)
        {
            if (!string.IsNullOrEmpty(i_testInstanceData.TestSlug) && this.testImplMap.ContainsKey(i_testInstanceData.TestSlug))
            {
                this.testImplMap[i_testInstanceData.TestSlug].ExitTestHandler(i_testInstanceData.TestKey);
            }
        }
        
        /// <summary>
        /// Registers providers for test_key and variant_key that read currentInstance each time
        /// they are evaluated, not values copied now. The flag prevents duplicate registration
        /// until clearABTestDataFromAnalyticsPayload resets it.
        /// </summary>
        private void setABTestDataToAnalyticsPayload()
        {
            if (this.abTestUserData == null || this.abTestUserData.currentInstance == null)
            {
                return;
            }

            // The casts require the injected analytics service to be the concrete
            // AnalyticsService. Any other IAnalyticsService implementation would throw
            // InvalidCastException here and in clearABTestDataFromAnalyticsPayload.
            if (!this.analyticsPayloadSetFlag)
            {
                ((AnalyticsService)this.analyticsService).AddConfigFromContext("test_key", () => { return this.abTestUserData.currentInstance.TestKey; });
                ((AnalyticsService)this.analyticsService).AddConfigFromContext("variant_key", () => { return this.abTestUserData.currentInstance.VariantKey; });
                this.analyticsPayloadSetFlag = true;
            }
        }

        private void clearABTestDataFromAnalyticsPayload()
        {
            ((AnalyticsService)this.analyticsService).RemoveConfigFromContext("test_key");
            ((AnalyticsService)this.analyticsService).RemoveConfigFromContext("variant_key");

            // Resetting the flag lets a later setABTestDataToAnalyticsPayload register the
            // providers again.
            this.analyticsPayloadSetFlag = false;
        }

        private void sendForcedToExitCurrentTestAnalyticsEvent(string i_servogramID, string i_testKey)
        {
            // The user ID passed in is sent under the payload key servogram_id, together with the
            // key of the test that was left.
            Dictionary<string, string> _payload = new Dictionary<string, string>()
                                                {
                                                    { "servogram_id", i_servogramID },
                                                    { "test_key", i_testKey }
                                                };

            this.analyticsService.TrackEvent("abtest_forced_exit", _payload);
        }

        /// <summary>
        /// Does nothing without a current instance. Otherwise it appends a history entry stamped
        /// with time, app version and build, clears currentInstance, and persists both the cleared
        /// instance and the history.
        /// </summary>
        private void moveCurrentTestToHistory(string i_newTestStatus)
        {
            if (this.abTestUserData != null && this.abTestUserData.currentInstance != null)
            {
                this.readLocalABTestInstanceHistoryData();

                if (this.abTestUserData.historyData == null)
                {
                    this.abTestUserData.historyData = new List<ABTestInstanceHistoryData>();
                }

                ABTestInstanceHistoryData _tmpNewHistoryData = new ABTestInstanceHistoryData(this.abTestUserData.currentInstance.Clone(), TimeUtils.GetEpochTimestamp().ToString(), GGApp.AppVersion, GGApp.AppBuildNumber.ToString());
                this.abTestUserData.currentInstance = null;
                this.abTestUserData.historyData.Add(_tmpNewHistoryData);
              
                this.persistLocalCurrentABTestInstanceData();
                this.persistLocalCurrentABTestInstanceHistoryData();
            }
        }

        /// <summary>
        /// Every finish method sets the flags before calling out, so callbacks that poll
        /// IsABTestLoaded already see true. Each reports its specific outcome first, then the
        /// boot-flow-completed callback and event.
        /// </summary>
        private void finishWithSuccess()
        {
            bjc.Info("Finishing AB Test flow with success");

            this.isABTestLoading = false;
            this.isABTestLoaded = true;

            // On the success paths, currentInstance has just been set and is ACCEPTED, so the
            // owner receives the live instance object.
            this.onRegisterSuccessExternalHandler(this.abTestUserData.currentInstance);

            var _eventPayload = new Dictionary<string, object>();
            _eventPayload.Add("testInstanceData", this.abTestUserData.currentInstance);

            EventDispatcher.DispatchEvent("ab-register-test-success", _eventPayload);

            this.onABTestBootFlowCompletedExternalHandler();

            EventDispatcher.DispatchEvent("ab-test-boot-flow-completed", null);
        }

        private void finishWithError(int i_errorCode, string i_errorMessage)
        {
            bjc.Info("Finishing AB Test flow with error");

            this.isABTestLoading = false;
            this.isABTestLoaded = true;

            this.onRegisterErrorExternalHandler(i_errorCode, i_errorMessage);

            var _eventPayload = new Dictionary<string, object>();
            _eventPayload.Add("errorCode", i_errorCode);
            _eventPayload.Add("errorMessage", i_errorMessage);

            EventDispatcher.DispatchEvent("ab-register-test-error", _eventPayload);

            this.onABTestBootFlowCompletedExternalHandler();

            EventDispatcher.DispatchEvent("ab-test-boot-flow-completed", null);
        }

        private void finishWithExitTest(ABTestInstanceData i_testInstance)
        {
            bjc.Info("Finishing AB Test flow with exit test");

            this.isABTestLoading = false;
            this.isABTestLoaded = true;

            // The test's own exit handler runs before the owner's ExitTestCallback, which gets
            // only the key and leaves the optional extra payload as null.
            this.runCurrentTestClientImplementationExitTest(i_testInstance);

            this.onExitTestExternalHandler(i_testInstance.TestKey);

            var _eventPayload = new Dictionary<string, object>();
            _eventPayload.Add("testInstance", i_testInstance);

            EventDispatcher.DispatchEvent("ab-exit-test", _eventPayload);

            this.onABTestBootFlowCompletedExternalHandler();

            EventDispatcher.DispatchEvent("ab-test-boot-flow-completed", null);
        }

        /// <summary>
        /// Used when no register outcome needs reporting, for example when disabled, throttled, or
        /// after a status check. Only the boot-flow-completed callback and event fire.
        /// </summary>
        private void finishSilently()
        {
            bjc.Info("Finishing AB Test flow with silently");

            this.isABTestLoading = false;
            this.isABTestLoaded = true;

            this.onABTestBootFlowCompletedExternalHandler();

            EventDispatcher.DispatchEvent("ab-test-boot-flow-completed", null);
        }

        private void readTestImplementationsFromContext()
        {
            Context _context = Context.GetInstance();

            if (_context.GetData("ctx/abservice", "testimplementations") != null)
            {
                // The cast assumes the value is a List<ITestImpl>, the type
                // ABTestServiceContextDef.Validate checks. A null list element would throw when
                // its TestSlug is read.
                List<ITestImpl> _testImplementations = (List<ITestImpl>)_context.GetData("ctx/abservice", "testimplementations");

                for (int i = 0; i < _testImplementations.Count; ++i)
                {
                    this.testImplMap[_testImplementations[i].TestSlug] = _testImplementations[i];
                }

                bjc.Info("Read KEY__TEST_IMPLEMENTATIONS from context with " + _testImplementations.Count + " implementations.");
            }
        }

        /// <summary>
        /// Linear search that yields the key's index in the list. For ["a", "b"] and key "b", found
        /// is true and the index is 1. When the key is absent, the index ends equal to the list
        /// count, so callers use it only when found is true.
        /// </summary>
        private void checkIfTestKeyInForcedExitButNotNotifiedTestKeyList(string i_testKey, out bool i_found, out int i_foundIndex)
        {
            i_found = false;
            i_foundIndex = 0;
            
            if (this.abTestServiceConfigData != null && this.abTestServiceConfigData.ForcedExitButNotNotifiedTestKeyList != null && this.abTestServiceConfigData.ForcedExitButNotNotifiedTestKeyList.Count > 0)
            {
                foreach(string _tmpTestKeyInList in this.abTestServiceConfigData.ForcedExitButNotNotifiedTestKeyList)
                {
                    if (_tmpTestKeyInList == i_testKey)
                    {
                        i_found = true;
                        break;
                    }

                    ++i_foundIndex;
                }
            }
        }

        public delegate void RegisterSuccessCallback(ABTestInstanceData i_testInstanceData);
        public delegate void RegisterErrorCallback(int i_errorCode, string i_errorMessage);
        public delegate void ExitTestCallback(string i_testKey, string i_extraPayload = null);
        public delegate void ABTestBootFlowCompletedCallback();
    }

    /// <summary>
    /// Kept in memory by the service. currentInstance and historyData are persisted under separate
    /// keys.
    /// </summary>
    internal class ABTestUserData
    {
        public ABTestInstanceData currentInstance;
        public List<ABTestInstanceHistoryData> historyData;
    }

    public class ABTestServiceContextDef : ISubContextDef
    {
        /// <summary>
        /// Seeds the ctx/abservice context with SDKVersion, the only key Validate requires. Keys
        /// such as forcedisable or testimplementations are optional and come from elsewhere.
        /// </summary>
        public void Init()
        {
            ContextBuilder
                .Create()
                .BeginContext("ctx/abservice")
                    .PutData("SDKVersion", "2.3.0", false)
                .EndContext();
        }

        /// <summary>
        /// Returns false with a reason string when the context is missing or a key has the wrong
        /// type. The reason stays null when validation passes.
        /// </summary>
        public bool Validate(out string i_reason)
        {
            bool _valid = true;
            StringBuilder _reasonSb = new StringBuilder();
            i_reason = null;

            Context ctx = Context.GetInstance();

            if (!ctx.HasContext("ctx/abservice"))
            {
                _valid = false;
                _reasonSb.Append("Context ").Append("ctx/abservice").Append("is missing.");
            }
            else
            {
                _reasonSb.Append("Problem on context parameters : [").Append("ctx/abservice").Append("]: ");

                if (!ctx.ContainsData("ctx/abservice", "SDKVersion")
                   || ctx.GetData("ctx/abservice", "SDKVersion") == null
                   || string.IsNullOrEmpty((string)ctx.GetData("ctx/abservice", "SDKVersion")))
                {
                    _valid = false;
                    _reasonSb.Append("Missing:").Append("SDKVersion").Append(",");
                }

                // Optional keys are checked only when present. registertestcalltimelimit must be a
                // boxed long, so an int value fails, and forcedisable must be a bool.
                if (ctx.ContainsData("ctx/abservice", "registertestcalltimelimit"))
                {
                    if (!(ctx.GetData("ctx/abservice", "registertestcalltimelimit") is long))
                    {
                        _valid = false;
                        _reasonSb.Append("Invalid:").Append("registertestcalltimelimit").Append(",");
                    }
                }

                if (ctx.ContainsData("ctx/abservice", "forcedisable"))
                {
                    if (!(ctx.GetData("ctx/abservice", "forcedisable") is bool))
                    {
                        _valid = false;
                        _reasonSb.Append("Invalid:").Append("forcedisable").Append(",");
                    }
                }

                if (ctx.ContainsData("ctx/abservice", "testimplementations"))
                {
                    // The type must be exactly List<ITestImpl>, matching the cast in
                    // readTestImplementationsFromContext. An array or a list of a derived type is
                    // reported as invalid.
                    if (ctx.GetData("ctx/abservice", "testimplementations") == null || !(ctx.GetData("ctx/abservice", "testimplementations") is List<ITestImpl>))
                    {
                        _valid = false;
                        _reasonSb.Append("Invalid:").Append("testimplementations").Append(",");
                    }
                }
            }

            if (!_valid && _reasonSb.Length > 0)
            {
                i_reason = _reasonSb.ToString();
            }

            return _valid;
        }
    }

    /// <summary>
    /// Common JSON fields for API requests. RequestKey and RequestTimestamp are marked JsonIgnore,
    /// so they stay on the client and are not serialized.
    /// </summary>
    internal abstract class BaseRequest
    {
        [JsonProperty(PropertyName = "appId")]
        public string AppID;

        [JsonProperty(PropertyName = "appVersion")]
        public string AppVersion;

        [JsonProperty(PropertyName = "platform")]
        public string Platform;

        [JsonProperty(PropertyName = "userId")]
        public string UserID;

        [JsonIgnore]
        public string RequestKey;

        [JsonIgnore]
        public long RequestTimestamp;

        /// <summary>
        /// Leaves every field at its default, including an empty RequestKey and a zero
        /// RequestTimestamp.
        /// </summary>
        protected BaseRequest() { }

        protected BaseRequest(string i_appID, string i_appVersion, string i_platform, string i_userID)
        {
            this.AppID = i_appID;
            this.AppVersion = i_appVersion;
            this.Platform = i_platform;
            this.UserID = i_userID;

            // Every request built through this constructor gets a new GUID key and the current
            // epoch timestamp.
            this.RequestKey = Guid.NewGuid().ToString();
            this.RequestTimestamp = TimeUtils.GetEpochTimestamp();
        }
    }

    internal abstract class BaseResponse
    {
        [JsonProperty(PropertyName = "status")]
        public string ResponseStatus;

        [JsonIgnore]
        public string ResponseKey;

        [JsonIgnore]
        public long ResponseTimestamp;

        /// <summary>
        /// Newtonsoft's deserializer calls this parameterless constructor, so every parsed response
        /// gets a fresh client-side key and a timestamp of when it was parsed.
        /// </summary>
        protected BaseResponse()
        {
            this.ResponseKey = Guid.NewGuid().ToString();
            this.ResponseTimestamp = TimeUtils.GetEpochTimestamp();            
        }
    }

    /// <summary>
    /// Carries the server's errorCode and errorMessage. registerServiceErrorHandler passes both
    /// straight to finishWithError.
    /// </summary>
    internal class ErrorResponse : BaseResponse
    {
        [JsonProperty(PropertyName = "errorCode")]
        public int ErrorCode;

        [JsonProperty(PropertyName = "errorMessage")]
        public string ErrorMessage;

        public ErrorResponse() { }
    }
}
