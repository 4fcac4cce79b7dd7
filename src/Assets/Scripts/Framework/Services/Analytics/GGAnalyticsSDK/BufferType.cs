namespace BrataRen.Framework.GGAnalytics.SDK
{
    /// <summary>
    /// SYNC writes each event out as it is tracked; ASYNC keeps events in a buffer written out once a frame.
    /// </summary>
    public enum BufferType
    {
        SYNC = 0,
        ASYNC = 1
    }
}
