using BrataRen.Framework.CoroutineController;

namespace BrataRen.Framework.Services.Verification
{
    /// <summary>
    /// Creates the receipt verifier of a platform ("android" or "ios"); null for another platform.
    /// </summary>
    public static class VerifierFactory
    {
        public static IVerifier create(string i_platform, ICoroutineController i_coroutineController)
        {
            switch (i_platform)
            {
                case VerifierConsts.PLATFORM_ANDROID:
                case VerifierConsts.PLATFORM_IOS:
                    return new StoreReceiptVerifier(i_platform, i_coroutineController);
                default:
                    return null;
            }
        }
    }
}
