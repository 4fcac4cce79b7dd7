namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// Events an ads adapter fires to its listeners.
    /// </summary>
    public enum AdEvent
    {
        INITIALIZED,

        BANNER_SHOWN,
        BANNER_FAILED,
        BANNER_CLICKED,
        BANNER_DISMISSED,
        BANNER_VISIBILITY_CHANGED,

        INTERSTITIAL_LOADED,
        INTERSTITIAL_FAILED,
        INTERSTITIAL_SHOWN,
        INTERSTITIAL_CLICKED,
        INTERSTITIAL_DISMISSED,
        INTERSTITIAL_EXPIRED,

        REWARDED_LOADED,
        REWARDED_FAILED,
        REWARDED_FAILED_TO_PLAY,
        REWARDED_SHOWN,
        REWARDED_REWARD_RECEIVED,
        REWARDED_DISMISSED,
        REWARDED_EXPIRED
    }
}
