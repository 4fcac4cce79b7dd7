/*
 * Holds the app's startup settings: an app ID, an optional mode, and callbacks for A/B test
 * registration success and failure, test exit, boot flow completion and deleting data from the
 * device. The public constructor sets every value once, and the properties have private setters.
 * Validate checks only that the app ID is present.
 */
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.DataPolicy;

namespace BrataRen.Framework.Core.App
{
    public class GGAppConfig
    {
        public string GGAppID { get; private set; }
        /// <summary>
        /// Nullable so that callers can leave the mode unset; the constructor defaults it to null.
        /// </summary>
        public GGMode? Mode { get; private set; }
        public ABTestService.RegisterSuccessCallback OnABTestRegisterSuccessCallback { get; private set; }
        public ABTestService.RegisterErrorCallback OnABTestRegisterFailCallback { get; private set; }
        public ABTestService.ExitTestCallback OnABTestExitTestCallback { get; private set; }
        public ABTestService.ABTestBootFlowCompletedCallback OnABTestBootFlowCompletedCallback { get; private set; }
        public GDPRClientServiceConsts.DeleteDataFromDevice OnDeleteDataFromDeviceCallback { get; private set; }

        /// <summary>
        /// Being private, this constructor stops outside code from creating a config without going
        /// through the full constructor.
        /// </summary>
        private GGAppConfig()
        {

        }
        
        public GGAppConfig(string i_ggAppId,
            ABTestService.RegisterSuccessCallback i_onABTestRegisterSuccessCallback,
            ABTestService.RegisterErrorCallback i_onABTestRegisterFailCallback,
            ABTestService.ExitTestCallback i_onABTestExitTestCallback,
            ABTestService.ABTestBootFlowCompletedCallback i_onABTestBootFlowCompletedCallback,
            GDPRClientServiceConsts.DeleteDataFromDevice i_onDeleteDataFromDeviceCallback,
            GGMode? i_mode = null
        )
        {
            GGAppID = i_ggAppId;
            OnABTestRegisterSuccessCallback = i_onABTestRegisterSuccessCallback;
            OnABTestRegisterFailCallback = i_onABTestRegisterFailCallback;
            OnABTestExitTestCallback = i_onABTestExitTestCallback;
            OnABTestBootFlowCompletedCallback = i_onABTestBootFlowCompletedCallback;
            OnDeleteDataFromDeviceCallback = i_onDeleteDataFromDeviceCallback;
            Mode = i_mode;
        }

        /// <summary>
        /// Returns false for a null or empty ID. The callbacks and the mode are not checked, so a
        /// config with null callbacks still passes.
        /// </summary>
        public bool Validate()
        {
            return !string.IsNullOrEmpty(GGAppID);            
        }
    }
}
