namespace BrataRen.Framework.Services.GameBackend
{
    /// <summary>
    /// Lifecycle status of a GameBackendService module.
    /// </summary>
    public enum EnumModuleStatus
    {
        NONE = 0,
        AWAKE = 1,
        STARTED = 2,
        DESTROYED = 3
    }
}
