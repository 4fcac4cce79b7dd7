// Stand-in for MoPubBase of the MoPub SDK for Unity: the banner positions and the GDPR consent states.
public class MoPubBase
{
    public enum AdPosition
    {
        TopLeft,
        TopCenter,
        TopRight,
        Centered,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    public static class Consent
    {
        public enum Status
        {
            Unknown = 0,
            Denied = 1,
            DoNotTrack = 2,
            PotentialWhitelist = 3,
            Consented = 4
        }
    }
}
