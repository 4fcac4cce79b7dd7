/*
 * Writes startup settings into named contexts through ContextBuilder's chain, where each PutData
 * stores one key in the context most recently begun. Initialize fills the service contexts from
 * environment variables and falls back to fixed "YOUR_..." strings when a variable is unset. Run
 * fills the core app context from a GGAppConfig plus fixed Android and production values.
 * CoreSDKContextUpdater.Run adds GGApp.Environment to the analytics context.
 */
using System.Collections.Generic;
using BrataRen.Framework.Context;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.CRMService;
using BrataRen.MergeDragons;

namespace BrataRen.Framework.Core.App {
    public static class ContextInitializer {
        #region Public methods
        /// <summary>
        /// The game's contexts, put before GGApp.Init: the shared secret of the studio's REST services (CRM,
        /// moderation; the MD_SHARED_SECRET setting), the GDPR service's hash secret (MD_GDPR_SECRET), the asset
        /// CDN's address (MD_CDN_URL, else AssetBundleUtility's own), the game backend's adapter (GameSparks) and modules (cloud save, live
        /// events, push notifications, social), the CRM code and gift handlers, the A/B test
        /// implementations, the Adjust app token of the analytics service (the GG_ADJUST_APP_TOKEN setting) and the Adjust
        /// tokens of the AdjustEvents (GG_ADJUST_TOKEN_LAUNCH, GG_ADJUST_TOKEN_PURCHASE, GG_ADJUST_TOKEN_LEVEL_COMPLETE).
        /// </summary>
        public static void Initialize() {
            // Unset and empty variables are treated alike, since every value below is tested with
            // IsNullOrEmpty before its fallback is chosen.
            string sharedS = System.Environment.GetEnvironmentVariable("MD_SHARED_SECRET");
            string gdprSecret = System.Environment.GetEnvironmentVariable("MD_GDPR_SECRET");
            string cdnUrl = System.Environment.GetEnvironmentVariable("MD_CDN_URL");
            string adjustAppToken = System.Environment.GetEnvironmentVariable("GG_ADJUST_APP_TOKEN");
            // The CDN entry trims trailing slashes from a set value, so "cdn/bundles//" becomes
            // "cdn/bundles". The CRM code map comes from createRedeemCodeImplementations, and the
            // A/B test list starts empty.
            ContextBuilder.Create()
            .BeginContext("ctx/common")
            .PutData("shared_s", string.IsNullOrEmpty(sharedS) ? "YOUR_SHARED_SECRET" : sharedS)
            .EndContext()
            .BeginContext("GDPRClientService")
            .PutData("HashSecretCode", string.IsNullOrEmpty(gdprSecret) ? "YOUR_HASH_SECRET_CODE" : gdprSecret)
            .EndContext()
            .BeginContext("ctx/assetbundleservice")
            .PutData("endpointurl", string.IsNullOrEmpty(cdnUrl) ? null : cdnUrl.TrimEnd('/'))
            .EndContext()
            .BeginContext("ctx/crmservice")
            .PutData("redeemcodeimpl", createRedeemCodeImplementations())
            .PutData("redeemgiftimpl", new CRMServiceRedeemGiftImpl())
            .EndContext()
            .BeginContext("ctx/gamebackend")
            .PutData("gameBackendAdapter", "Gamesparks")
            .PutData("enabledModules", new List<System.Type> {
                typeof(global::BrataRen.Framework.Services.GameBackend.Persistency.PersistencyGBSModule),
                typeof(global::BrataRen.Framework.Services.GameBackend.LiveEvent.LiveEventGBSModule),
                typeof(global::BrataRen.Framework.Services.GameBackend.PushNotification.PushNotificationGBSModule),
                typeof(MDSocialGBSModule) })
            .EndContext()
            .BeginContext("ctx/abservice")
            .PutData("testimplementations", new List<ITestImpl>())
            .EndContext()
            .BeginContext("AnalyticsService")
            .PutData("AdjustAppToken", string.IsNullOrEmpty(adjustAppToken) ? "YOUR_ADJUST_APP_TOKEN" : adjustAppToken)
            .PutData("AdjustCustomEventTokenMap", new Dictionary<string, string> {
                { AdjustEvents.EVENT_LAUNCH, adjustEventToken("GG_ADJUST_TOKEN_LAUNCH") },
                { AdjustEvents.EVENT_PURCHASE, adjustEventToken("GG_ADJUST_TOKEN_PURCHASE") },
                { AdjustEvents.EVENT_LEVEL_COMPLETE, adjustEventToken("GG_ADJUST_TOKEN_LEVEL_COMPLETE") } })
            .EndContext();
        }

        /// <summary>
        /// When the setting is unset, returns "YOUR_" plus the name without its first three
        /// characters, so GG_ADJUST_TOKEN_LAUNCH falls back to "YOUR_ADJUST_TOKEN_LAUNCH". A name
        /// shorter than three characters makes Substring throw.
        /// </summary>
        static string adjustEventToken(string setting) {
            string token = System.Environment.GetEnvironmentVariable(setting);
            return string.IsNullOrEmpty(token) ? "YOUR_" + setting.Substring(3) : token;
        }

        /// <summary>
        /// Keys each redeem-code handler by its GetProductType value. If two handlers report the
        /// same type, the later one in the array silently replaces the earlier.
        /// </summary>
        static Dictionary<string, ICRMServiceRedeemCodeImpl> createRedeemCodeImplementations() {
            Dictionary<string, ICRMServiceRedeemCodeImpl> map = new Dictionary<string, ICRMServiceRedeemCodeImpl>();
            foreach(ICRMServiceRedeemCodeImpl impl in new ICRMServiceRedeemCodeImpl[] {
                new CRMServiceCurrencyGemRedeemCodeImpl(), new CRMServiceCurrencyGemReturnCodeImpl(),
                new CRMServiceCurrencyEmblemRedeemCodeImpl(), new CRMServiceCurrencyEmblemReturnCodeImpl(),
                new CRMServiceCurrencyStoneRedeemCodeImpl(), new CRMServiceCurrencyStoneReturnCodeImpl() }) {
                map[impl.GetProductType()] = impl;
            }
            return map;
        }

        /// <summary>
        /// Platform and environment are fixed to Android and production whatever i_config holds.
        /// Only the run mode comes from i_config, falling back to production when Mode is null, so
        /// i_config itself must not be null.
        /// </summary>
        public static void Run(GGAppConfig i_config) {
            ContextBuilder.Create()
            .BeginContext("ctx/coreapp")
            .PutData("SDKVersion", "0.10.1")
            .PutData("ggappid", i_config.GGAppID)
            .PutData("platform", GGPlatform.ANDROID)
            .PutData("platformstr", CommonUtils.EnumToString(GGPlatform.ANDROID, true))
            .PutData("environment", GGEnvironment.PRODUCTION)
            .PutData("environmentstr", CommonUtils.EnumToString(GGEnvironment.PRODUCTION, true))
            .PutData("apprunmode", i_config.Mode ?? GGMode.PRODUCTION)
            .PutData("bundleid", AppSettings.bundleIdentifier)
            .PutData("bundleversion", AppSettings.version)
            .PutData("bundlebuildnumber", AppSettings.buildNumber)
            .EndContext();
        }
        #endregion
    }

    internal static class CoreSDKContextUpdater {
        #region Public methods
        /// <summary>
        /// Reads GGApp.Environment at call time, so it must run after that value is set.
        /// </summary>
        public static void Run() {
            ContextBuilder.Create().BeginContext("AnalyticsService")
            .PutData("Environment", GGApp.Environment)
            .EndContext();
        }
        #endregion
    }
}
