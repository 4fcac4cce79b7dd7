namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// The app's key/value store: a cache in front of one or more data store adapters (PlayerPrefs, ...),
    /// whose changes can be listened to by key.
    /// </summary>
    public interface IPersistencyService : IService, IRDataStore, IWDataStore, IListenable<object>
    {
    }
}
