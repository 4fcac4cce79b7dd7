namespace BrataRen.Framework.GGAnalytics.SDK
{
    /// <summary>
    /// NORMAL is the production mode; SAFE (development and test builds) also logs every event.
    /// </summary>
    public enum Mode
    {
        NORMAL = 0,
        SAFE = 1
    }
}
