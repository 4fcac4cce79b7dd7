namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// The ads SDK's consent status (GDPRManager casts the MoPub consent status to it, value for value).
    /// Not the game's DataPolicy.ConsentStatus.
    /// </summary>
    public enum ConsentStatus
    {
        Unknown = 0,
        Denied = 1,
        DoNotTrack = 2,
        PotentialWhitelist = 3,
        Consented = 4
    }
}
