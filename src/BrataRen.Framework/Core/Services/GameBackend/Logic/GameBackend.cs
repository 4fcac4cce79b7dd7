using BrataRen.Framework.Logger;
using BrataRen.MergeDragons;

namespace BrataRen.Framework.Services.GameBackend
{
    /// <summary>
    /// The simplest way how to access all modules of the GameBackendService.
    /// (used as reference / shortcut (module.var) to specific module instances)
    /// </summary>
    public static class GameBackend
    {
        /// <summary>
        /// Every module accessor returns null until Init has received a service, and also for
        /// modules that the service has not loaded.
        /// </summary>
        public static MDSocialGBSModule MDSocialModule
        {
            get { return GetMDSocialModule(); }
        }
        /// <summary>
        /// Stays false until the matching module accessor has been read at least once. Reading the
        /// flag on its own never looks the module up.
        /// </summary>
        public static bool MDSocialModuleEnabled
        {
            get { return mdSocialModuleEnabled; }
        }

        public static Authentication.AuthenticationGBSModule AuthenticationModule
        {
            get { return GetAuthenticationModule(); }
        }
        public static bool AuthenticationModuleEnabled
        {
            get { return authenticationModuleEnabled; }
        }

        public static Common.CommonGBSModule CommonModule
        {
            get { return GetCommonModule(); }
        }
        public static bool CommonModuleEnabled
        {
            get { return commonModuleEnabled; }
        }

        public static LiveEvent.LiveEventGBSModule LiveEventModule
        {
            get { return GetLiveEventModule(); }
        }
        public static bool LiveEventModuleEnabled
        {
            get { return liveEventModuleEnabled; }
        }

        public static Persistency.PersistencyGBSModule PersistencyModule
        {
            get { return GetPersistencyModule(); }
        }
        public static bool PersistencyModuleEnabled
        {
            get { return persistencyModuleEnabled; }
        }

        public static PushNotification.PushNotificationGBSModule PushNotificationModule
        {
            get { return GetPushNotificationModule(); }
        }
        public static bool PushNotificationModuleEnabled
        {
            get { return pushNotificationModuleEnabled; }
        }

        /// <summary>
        /// Module: MDSocial
        /// </summary>
        private static MDSocialGBSModule mdSocialModule;
        /// <summary>
        /// Enabled/Disabled state of the module: MDSocial
        /// Set by the GameBackendService (defined by context data)
        /// </summary>
        private static bool mdSocialModuleEnabled;

        /// <summary>
        /// The GameBackendService instance
        /// </summary>
        private static IGameBackendService gameBackendService;

        /// <summary>
        /// Initialization state of the GameBackend
        /// </summary>
        private static bool initialized;

        /// <summary>
        /// Module: Authentication
        /// </summary>
        private static Authentication.AuthenticationGBSModule authenticationModule;
        /// <summary>
        /// Enabled/Disabled state of the module: Authentication
        /// Set by the GameBackendService (defined by context data)
        /// </summary>
        private static bool authenticationModuleEnabled;

        /// <summary>
        /// Module: Common
        /// </summary>
        private static Common.CommonGBSModule commonModule;
        /// <summary>
        /// Enabled/Disabled state of the module: Common
        /// Set by the GameBackendService (defined by context data)
        /// </summary>
        private static bool commonModuleEnabled;

        /// <summary>
        /// Module: LiveEvent
        /// </summary>
        private static LiveEvent.LiveEventGBSModule liveEventModule;
        /// <summary>
        /// Enabled/Disabled state of the module: LiveEvent
        /// Set by the GameBackendService (defined by context data)
        /// </summary>
        private static bool liveEventModuleEnabled;

        /// <summary>
        /// Module: Persistency
        /// </summary>
        private static Persistency.PersistencyGBSModule persistencyModule;
        /// <summary>
        /// Enabled/Disabled state of the module: Persistency
        /// Set by the GameBackendService (defined by context data)
        /// </summary>
        private static bool persistencyModuleEnabled;

        /// <summary>
        /// Module: PushNotification
        /// </summary>
        private static PushNotification.PushNotificationGBSModule pushNotificationModule;
        /// <summary>
        /// Enabled/Disabled state of the module: PushNotification
        /// Set by the GameBackendService (defined by context data)
        /// </summary>
        private static bool pushNotificationModuleEnabled;

        /// <summary>
        /// Initializes the GameBackend data with a GameBackendService instance (an object which implements IGameBackendService)
        /// </summary>
        /// <param name="i_service">GameBackendService instance</param>
        internal static void Init(IGameBackendService i_service)
        {
            // Only the first call takes effect, and later calls are ignored even if they pass a
            // different service. Passing null still marks the class as initialized, so after that
            // every accessor keeps returning null.
            if (!initialized)
            {
                gameBackendService = i_service;
                initialized = true;
            }
        }

        #region Accessors_Private

        /// <summary>
        /// Gets the Module: MDSocial
        /// </summary>
        /// <returns>The Module: MDSocial if enabled (or null)</returns>
        private static MDSocialGBSModule GetMDSocialModule()
        {
            // A module that is found is cached for the rest of the process and is never cleared
            // here. A null result is not cached, so each access asks the service again until the
            // module has been added.
            if (mdSocialModule == null)
            {
                if (gameBackendService != null)
                {
                    mdSocialModule = gameBackendService.GetModule<MDSocialGBSModule>();
                    // Set whenever the service is consulted, whether or not a module came back.
                    mdSocialModuleEnabled = true;
                }
            }
            return mdSocialModule;
        }

        /// <summary>
        /// Gets the Module: Authentication
        /// </summary>
        /// <returns>The Module: Authentication if enabled (or null)</returns>
        private static Authentication.AuthenticationGBSModule GetAuthenticationModule()
        {
            // Uses the same lazy lookup and caching rules as GetMDSocialModule.
            if (authenticationModule == null)
            {
                if (gameBackendService != null)
                {
                    authenticationModule = gameBackendService.GetModule<Authentication.AuthenticationGBSModule>();
                    authenticationModuleEnabled = true;
                }
            }
            return authenticationModule;
        }

        /// <summary>
        /// Gets the Module: Common
        /// </summary>
        /// <returns>The Module: Common if enabled (or null)</returns>
        private static Common.CommonGBSModule GetCommonModule()
        {
            // Uses the same lazy lookup and caching rules as GetMDSocialModule.
            if (commonModule == null)
            {
                if (gameBackendService != null)
                {
                    commonModule = gameBackendService.GetModule<Common.CommonGBSModule>();
                    commonModuleEnabled = true;
                }
            }

            return commonModule;
        }

        /// <summary>
        /// Gets the Module: LiveEvent
        /// </summary>
        /// <returns>The Module: LiveEvent if enabled (or null)</returns>
        private static LiveEvent.LiveEventGBSModule GetLiveEventModule()
        {
            // Uses the same lazy lookup and caching rules as GetMDSocialModule.
            if (liveEventModule == null)
            {
                if (gameBackendService != null)
                {
                    liveEventModule = gameBackendService.GetModule<LiveEvent.LiveEventGBSModule>();
                    liveEventModuleEnabled = true;
                }
            }

            return liveEventModule;
        }

        /// <summary>
        /// Gets the Module: Persistency
        /// </summary>
        /// <returns>The Module: Persistency if enabled (or null)</returns>
        private static Persistency.PersistencyGBSModule GetPersistencyModule()
        {
            // Uses the same lazy lookup and caching rules as GetMDSocialModule.
            if (persistencyModule == null)
            {
                if (gameBackendService != null)
                {
                    persistencyModule = gameBackendService.GetModule<Persistency.PersistencyGBSModule>();
                    persistencyModuleEnabled = true;
                }
            }

            return persistencyModule;
        }

        /// <summary>
        /// Gets the Module: PushNotification
        /// </summary>
        /// <returns>The Module: PushNotification if enabled (or null)</returns>
        private static PushNotification.PushNotificationGBSModule GetPushNotificationModule()
        {
            // Uses the same lazy lookup and caching rules as GetMDSocialModule.
            if (pushNotificationModule == null)
            {
                if (gameBackendService != null)
                {
                    pushNotificationModule = gameBackendService.GetModule<PushNotification.PushNotificationGBSModule>();
                    pushNotificationModuleEnabled = true;
                }
            }
            return pushNotificationModule;
        }

        #endregion
    }
}
