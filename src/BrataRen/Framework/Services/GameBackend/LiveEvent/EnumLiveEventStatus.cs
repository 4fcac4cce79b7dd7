namespace BrataRen.Framework.Services.GameBackend.LiveEvent {
    /// <summary>
    /// Status of a live event as sent by the backend.
    /// </summary>
    public enum EnumLiveEventStatus {
        INACTIVE = 0,
        TEASER = 1,
        ACTIVE = 2,
        FINISHED = 3
    }
}
