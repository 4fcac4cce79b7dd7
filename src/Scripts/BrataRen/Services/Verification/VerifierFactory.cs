using BrataRen.Framework.CoroutineController;

namespace BrataRen.Framework.Services.Verification
{
    public static class VerifierFactory
    {
        /// <summary>
        /// The receipt verifier of a store platform ("android" or "ios"); null for a platform without one.
        /// </summary>
        public static IVerifier create(string i_platform, ICoroutineController i_coroutineController)
        {
            switch (i_platform)
            {
                case VerifierConsts.PLATFORM_ANDROID:
                case VerifierConsts.PLATFORM_IOS:
                    return new ReceiptVerifier(i_platform, i_coroutineController);
                default:
                    return null;
            }
        }
    }
}
