namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// Device class an ad unit is meant for. smartphone / tablet are the older names of MOBILE / TABLET.
    /// </summary>
    public enum AdDeviceType
    {
        ALL_DEVICE = 0,
        MOBILE = 1,
        TABLET = 2,
        smartphone = MOBILE,
        tablet = TABLET
    }
}
