namespace BrataRen.Framework.Services.GameBackend
{
    /// <summary>
    /// Base class for all GameBackendService modules.
    /// </summary>
    public abstract class AbstractGameBackendServiceModule : IGameBackendServiceModule
    {
        /// <summary>
        /// Current lifecycle status of the module
        /// </summary>
        protected EnumModuleStatus status;

        /// <summary>
        /// The logger instance
        /// </summary>
        protected BrataRen.Framework.Logger.LogWriter logger;

        /// <summary>
        /// The GameBackendService instance
        /// </summary>
        protected IGameBackendService gameBackendService;

        /// <summary>
        /// Called by GameBackendService.AddModule after SetLogger and before Start, so the logger
        /// can already be used here.
        /// </summary>
        public abstract void Awake();

        public abstract void Start();

        public abstract void Destroy();

        /// <summary>
        /// Holds the enum's default value until a subclass assigns a status in Awake, Start or
        /// Destroy.
        /// </summary>
        public EnumModuleStatus Status
        {
            get { return status; }
        }

        /// <summary>
        /// Subclasses check for null before logging, since a module built outside AddModule may
        /// never get a logger.
        /// </summary>
        public void SetLogger(BrataRen.Framework.Logger.LogWriter i_logger)
        {
            logger = i_logger;
        }
    }
}
