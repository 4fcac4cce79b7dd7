namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// A store behind the persistency service (for example PlayerPrefsAdapter).
    /// </summary>
    public interface IDataStoreAdapter : IService, IRDataStore, IWDataStore
    {
    }
}
