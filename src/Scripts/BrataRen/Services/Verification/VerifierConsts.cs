/*
 * Constants for the receipt verification client: platform names, a log prefix, receipt field keys
 * and the endpoint used by the API. It also lists the error categories a verification can report.
 */
namespace BrataRen.Framework.Services.Verification
{
    public static class VerifierConsts
    {
        public const string SDK_VERSION = "2.2.0";
        public const string SERVICE_MODULE_NAME = "IAP-VERIFIER-API";
        public const string PLATFORM_IOS = "ios";
        public const string PLATFORM_ANDROID = "android";
        public const string PLATFORM_UNKNOWN = "unknown";
        public const string LOG_PREFIX = "[IappVerifier] ";

        public const string RECEIPT_KEY_APPID     = "appId";
        public const string RECEIPT_KEY_BUNDLEID  = "bundleId";
        public const string RECEIPT_KEY_APPVERSION = "appVersion";
        public const string RECEIPT_KEY_USERID    = "userId";
        public const string RECEIPT_KEY_PRODUCTID = "productId";
        public const string RECEIPT_KEY_RECEIPT   = "receipt";
        public const string RECEIPT_KEY_SIGNATURE = "signature";

        private const string ENDPOINT_PRODUCTION_URL = "https://iap.verifier.example";
        private const string ENDPOINT_SANDBOX_URL = "https://iap-sandbox.verifier.example";

        private const string ENDPOINT_URL_POSTFIX_IOS = "/ios";
        private const string ENDPOINT_URL_POSTFIX_ANDROID = "/android";
        private const string ENDPOINT_URL_POSTFIX_AMAZON = "/amazon";

        /// <summary>
        /// API_ENDPOINT is built at compile time by joining the production base address with the
        /// Android path suffix, so it is one fixed constant.
        /// </summary>
        public const string API_ENDPOINT = ENDPOINT_PRODUCTION_URL + ENDPOINT_URL_POSTFIX_ANDROID;
    }

    /// <summary>
    /// None is the zero value and therefore the default.
    /// </summary>
    public enum VerificationErrorType
    {
        None,
        Unknown,
        Http,
        Timeout,
        Server,
        Service,
        WrongBundleId,
        WrongProductId,
        InvalidReceipt,
    }
}
