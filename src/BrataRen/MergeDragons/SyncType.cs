namespace BrataRen.MergeDragons
{
    /// <summary>
    /// How a sync action reaches the save store: flushed at once (Synchronous), batched by the update
    /// loop (Asynchronous), or applied locally only (Offline).
    /// </summary>
    public enum SyncType
    {
        Synchronous = 0,
        Asynchronous = 1,
        Offline = 2
    }
}
