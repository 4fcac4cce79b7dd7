namespace BrataRen.Framework.Services.GameBackend
{
    /// <summary>
    /// A module of the GameBackendService with its own lifecycle.
    /// </summary>
    public interface IGameBackendServiceModule
    {
        EnumModuleStatus Status { get; }

        void SetLogger(BrataRen.Framework.Logger.LogWriter i_logger);

        void Awake();

        void Start();

        void Destroy();
    }
}
