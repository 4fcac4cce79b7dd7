using System;
using System.Collections.Generic;
using BrataRen.Framework.Context;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.User;

namespace BrataRen.Framework.Core.App
{
    /// <summary>
    /// The app's boot. Init fills the core contexts, loads the core services (persistency over PlayerPrefs, user,
    /// analytics, GDPR, A/B tests), lets the A/B test boot flow run with the config's callbacks and, once that flow
    /// is over, dispatches "ggapp-init-complete".
    /// </summary>
    public static class GGApp
    {
        #region Constants
        public const string EVENT_INIT_COMPLETE = "ggapp-init-complete";
        const string EVENT_AB_BOOT_FLOW_COMPLETED = "ab-test-boot-flow-completed";
        const string ENVIRONMENT_VARIABLE = "GG_ENVIRONMENT";
        #endregion

        #region Private fields
        static GGAppConfig config;
        static bool servicesLoaded;
        static bool abBootFlowCompleted;
        static readonly LogWriter logger = GGLogger.GetLogWriter(typeof(GGApp));
        #endregion

        #region Public properties
        public static bool IsInitialized { get; private set; }
        public static bool IsInitCompleted { get; private set; }

        public static string AppID => config != null ? config.GGAppID : Context.Context.GetInstance().GetData("ctx/coreapp", "ggappid") as string;
        public static string AppVersion => AppSettings.version;
        public static int AppBuildNumber => AppSettings.buildNumber;
        public static GGPlatform Platform => GGPlatform.ANDROID;
        public static string PlatformStr => CommonUtils.EnumToString(Platform, true);
        public static GGMode Mode => (config != null && config.Mode.HasValue) ? config.Mode.Value : GGMode.PRODUCTION;

        /// <summary>
        /// The backend environment: the GG_ENVIRONMENT setting when it names one, else the one of the "ctx/coreapp" context.
        /// </summary>
        public static GGEnvironment Environment
        {
            get
            {
                GGEnvironment fromSetting;
                if (Enum.TryParse(System.Environment.GetEnvironmentVariable(ENVIRONMENT_VARIABLE), true, out fromSetting))
                {
                    return fromSetting;
                }
                object fromContext = Context.Context.GetInstance().GetData("ctx/coreapp", "environment");
                return fromContext is GGEnvironment ? (GGEnvironment)fromContext : GGEnvironment.PRODUCTION;
            }
        }
        #endregion

        #region Public methods
        public static void Init(GGAppConfig i_config)
        {
            if (i_config == null || !i_config.Validate())
            {
                throw GGExceptionHelper.CreateException(10001, typeof(GGApp));
            }
            if (IsInitialized)
            {
                logger.Warning("GGApp is already initialised.");
                return;
            }

            config = i_config;
            IsInitialized = true;

            ContextInitializer.Run(i_config);
            CoreSDKContextUpdater.Run();
            ContextBuilder.Create().BeginContext("AnalyticsService")
                .PutData("ApplicationId", AppID)
                .PutData("ApplicationVersion", AppVersion)
                .EndContext();

            EventDispatcher.AddEventListener(EVENT_AB_BOOT_FLOW_COMPLETED, onABBootFlowCompleted, true);

            ServiceLocator.Instance.LoadServices(new Dictionary<Type, IService>
            {
                { typeof(IPersistencyService), new PersistencyService(new IDataStoreAdapter[] { new PlayerPrefsAdapter() }) },
                { typeof(IUserService), new UserService() },
                { typeof(IAnalyticsService), new AnalyticsService() },
                { typeof(IGDPRClientService), new GDPRClientService(i_config.OnDeleteDataFromDeviceCallback) },
                { typeof(IABTestService), new ABTestService(i_config.OnABTestRegisterSuccessCallback, i_config.OnABTestRegisterFailCallback, i_config.OnABTestExitTestCallback, i_config.OnABTestBootFlowCompletedCallback) }
            });

            servicesLoaded = true;
            completeInitIfReady();
        }
        #endregion

        #region Private methods
        static void onABBootFlowCompleted(string i_eventType, Dictionary<string, object> i_payload)
        {
            abBootFlowCompleted = true;
            completeInitIfReady();
        }

        static void completeInitIfReady()
        {
            if (!servicesLoaded || !abBootFlowCompleted || IsInitCompleted)
            {
                return;
            }
            IsInitCompleted = true;
            logger.Info("GGApp init complete [" + AppID + " " + AppVersion + " " + PlatformStr + " " + Environment + "]");
            EventDispatcher.DispatchEvent(EVENT_INIT_COMPLETE, new Dictionary<string, object> { { "appId", AppID } });
        }
        #endregion
    }
}
