namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// Reading side of a key/value store. Each getter returns the default when the key holds no value of its type.
    /// </summary>
    public interface IRDataStore
    {
        object this[object key, object defaultValue] { get; }

        float GetFloat(object key, float def = 0f);
        long GetLong(object key, long def = 0L);
        int GetInt(object key, int def = 0);
        string GetString(object key, string def = null);
        bool GetBool(object key, bool def = false);

        bool HasKey(object key);
        object[] GetKeys();
    }
}
