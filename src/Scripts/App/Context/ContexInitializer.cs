using BrataRen.Framework.Context;
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Core.App {
    internal static class CoreAppContextInitializer {
        #region Public methods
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
        public static void Run() {
            ContextBuilder.Create().BeginContext("AnalyticsService")
            .PutData("Environment", GGApp.Environment)
            .EndContext();
        }
        #endregion
    }
}
