/*
 * Creates the ad unit ID store backend, always the Android one, and passes the test mode flag
 * through.
 */
namespace BrataRen.Framework.Services.Advertising
{
    public static class AdUnitIDStoreBackendFactory
    {
        public static AdUnitIDStoreBackendAbstract Create(bool testMode = false)
        {
           return new AdUnitIDStoreBackendAndroid(testMode);
        }
    }
}
