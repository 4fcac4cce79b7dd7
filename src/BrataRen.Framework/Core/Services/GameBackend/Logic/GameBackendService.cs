using BrataRen.Framework.Context;
using BrataRen.Framework.Logger;
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.GameBackend
{
    /// <summary>
    /// Unity SDK for communicating with the GBS (GameBackend Service - currently GameSparks).
    /// </summary>
    public class GameBackendService : AbstractService, IGameBackendService
    {
        /// <summary>
        /// The logger instance
        /// </summary>
        private static LogWriter _logWriter;

        /// <summary>
        /// Holder dictionary for all GBS module classes
        /// </summary>
        private readonly Dictionary<Type, IGameBackendServiceModule> gbsModuleMap 
            = new Dictionary<Type, IGameBackendServiceModule>();

        /// <summary>
        /// Returns whether the client connected to the backend service or not (flag only).
        /// </summary>
        /// <returns>true if the client is available otherwise false</returns>
        public bool IsAvailable
        {
            // Throws GameBackendServiceException when the configured adapter mode is neither
            // "Gamesparks" nor "Mock".
            get { return GameBackendServiceUtils.IsAvailable(); }
        }

        /// <summary>
        /// Returns whether the you are authenticated by the backend service or not (flag only).
        /// </summary>
        /// <returns>true if the client is authenticated otherwise false</returns>
        public bool IsAuthenticated
        {
            // The null check covers reads that happen before Start has loaded the Authentication
            // module.
            get { return GameBackend.AuthenticationModule != null && GameBackend.AuthenticationModule.IsAuthenticated; }
        }

        /// <summary>
        /// Get the logger instance
        /// </summary>
        public static LogWriter GetLogger()
        {
            // Created on first use. The service and every module it adds share this one writer.
            if (_logWriter == null)
            {
                _logWriter = GGLogger.GetLogWriter("GameBackend");
            }

            return _logWriter;
        }

        public void Awake()
        {
            // FIX FOR EXECUTION OREDR DEPENDENT SERVICES:
            // Initializing GameBackend with an instance of GameBackendService
            // -> with this procedure it is not necessary to get the GameBackend instances from the ServiceLocator
            GameBackend.Init(this);
        }

        public void Start()
        {
            Log("GameBackendService Unity SDK version: 3.3.0");
            Log("GameSparks Unity SDK version: " + GameSparks.Core.GS.Version);

            // Must run before the authentication call below, because AuthenticationModule stays
            // null until loadModules has added it.
            loadModules();

            // Both outcomes are only logged. A failed authentication does not stop Start.
            GameBackend.AuthenticationModule.Authenticate(
                delegate ()
                {
                    Log("GameSparks authentication succeeded.");
                }, delegate (GameBackendServiceException ex)
                {
                    Log("GameSparks authentication failed. Error details: " + ex.Message);
                }
            );
        }

        public void Destroy()
        {
            // Each module's Destroy runs before the map is cleared. References that GameBackend
            // has already cached are not reset here.
            foreach (IGameBackendServiceModule module in gbsModuleMap.Values)
            {
                module.Destroy();
            }
            gbsModuleMap.Clear();
        }


        /// <summary>
        /// Generic method to add a GameBackendService module to the sevice
        /// </summary>
        /// <typeparam name="T">Should be a class that implements IGameBackendServiceModule interface</typeparam>
        public void AddModule<T>()
            where T : IGameBackendServiceModule, new()
        {
            // A type that is already present is ignored, so repeated calls never re-run Awake or
            // Start.
            if (!gbsModuleMap.ContainsKey(typeof(T)))
            {
                IGameBackendServiceModule module = new T();
                // The logger is set before Awake so modules can log from Awake. The module is
                // stored only after Start, so GetModule for its own type returns null during its
                // Awake and Start.
                module.SetLogger(GetLogger());
                module.Awake();
                module.Start();
                gbsModuleMap[typeof(T)] = module;
            }
        }

        /// <summary>
        /// Generic method to add a GameBackendService module to the service
        /// </summary>
        /// <param name="i_moduleType">The type of the module which should implement IGameBackendServiceModule interface as a "base" interface</param>
        public void AddModule(Type i_moduleType)
        {
            // Null is ignored. CreateInstance needs a public parameterless constructor, and an
            // instance that does not implement IGameBackendServiceModule is dropped without error.
            if (i_moduleType != null)
            {
                if (!gbsModuleMap.ContainsKey(i_moduleType))
                {
                    IGameBackendServiceModule module = Activator.CreateInstance(i_moduleType) as IGameBackendServiceModule;
                    if (module != null)
                    {
                        module.SetLogger(GetLogger());
                        module.Awake();
                        module.Start();
                        gbsModuleMap[i_moduleType] = module;  
                    }          
                }
            }
        }

        /// <summary>
        /// Gets the module instance by template class type
        /// </summary>
        /// <typeparam name="T">Type of the module to return</typeparam>
        /// <returns>The module instance or null</returns>
        public T GetModule<T>()
            where T : class
        {
            // Lookup is by exact type. Asking for a base class or an interface finds nothing.
            if (gbsModuleMap.ContainsKey(typeof(T)))
            {
                return gbsModuleMap[typeof(T)] as T;
            }
            return null;
        }

        /// <summary>
        /// Removes the module instance by template class type
        /// </summary>
        /// <typeparam name="T">Type of the module to be removed</typeparam>
        public void RemoveModule<T>()
        {
            // Only the map entry is removed. The module's Destroy is not called here.
            if (gbsModuleMap.ContainsKey(typeof(T)))
            {
                gbsModuleMap.Remove(typeof(T));
            }
        }

        /// <summary>
        /// Loads GameBackendService modules
        /// </summary>
        private void loadModules()
        {
            // Authentication and Common are always loaded first. Listing them again in the context
            // data has no effect.
            AddModule<Authentication.AuthenticationGBSModule>();
            AddModule<Common.CommonGBSModule>();

            if (Context.Context.GetInstance().ContainsData("ctx/gamebackend", "enabledModules"))
            {
                // The context value must be a List<Type>. Modules are created, awoken and started
                // in list order.
                List<Type> enabledModules = Context.Context.GetInstance().GetData("ctx/gamebackend", "enabledModules") as List<Type>;
                foreach (Type enabledModuleType in enabledModules)
                {
                    AddModule(enabledModuleType);
                }
            }
        }

        /// <summary>
        /// Logs a message for the Game Backend
        /// </summary>
        public static void Log(string message)
        {
            GetLogger().Log(LogLevel.Custom, message, null);
        }

        public static void LogMock(string message)
        {
            GetLogger().Log(LogLevel.Custom, message, GGLogger.DEFAULT_MOCK_LOG_COLOR);
        }
    }
}
