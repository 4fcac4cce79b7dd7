/*
 * Offers server time, remote application settings and client IP queries through an adapter chosen
 * in Awake from the context entry "ctx/gamebackend"/"gameBackendAdapter". Each query checks two
 * things: that an adapter is set, and that the authentication module reports IsAuthenticated. If
 * either check fails, it reports the failure once through i_onError and returns. Otherwise it
 * passes its arguments and both callbacks unchanged to the adapter, so results and backend errors
 * come from the adapter. Destroy clears the adapter, so queries before Awake or after Destroy fail
 * without reaching the backend.
 */
using System;

namespace BrataRen.Framework.Services.GameBackend.Common {
    public class CommonGBSModule : AbstractGameBackendServiceModule {
        public override void Awake() {
            // The as cast yields null for a missing or non-string entry, and the factory turns
            // null into the mock adapter.
            string adapterType = Context.Context.GetInstance().GetData("ctx/gamebackend", "gameBackendAdapter") as string;

            this.adapter = CommonRemoteAdapterFactory.GetCommonServiceAdapter(adapterType);
            this.status = EnumModuleStatus.AWAKE;
            if (this.logger != null) {
                this.logger.Info("GameBackendService Common module is awake!");
            }
        }

        public override void Start() {
            this.status = EnumModuleStatus.STARTED;
            if (this.logger != null) {
                this.logger.Info("GameBackendService Common module is started!");
            }
        }

        public override void Destroy() {
            this.adapter = null;
            this.status = EnumModuleStatus.DESTROYED;
            if (this.logger != null) {
                this.logger.Info("GameBackendService Common module is destroyed!");
            }
        }

        /// <summary>
        /// The adapter check runs before the authentication check, so with no adapter the error
        /// names the missing adapter even when the user is also unauthenticated.
        /// </summary>
        public void GetCurrentServerUTC(string i_callbackPayload, Action<string, double?, double?> i_onSuccess, Action<GameBackendServiceException> i_onError) {
            if (this.adapter == null) {
                i_onError(new GameBackendServiceException("Common module adapter is not set."));
                return;
            }
            // Authentication is read on every call rather than cached, so a session change between
            // calls takes effect at once.
            if (!GameBackend.AuthenticationModule.IsAuthenticated) {
                i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
                return;
            }

            this.adapter.GetCurrentServerUTC(i_callbackPayload, i_onSuccess, i_onError);
        }

        public void GetApplicationSettings(string i_applicationID, Action<RemoteAppSettings> i_onSuccess, Action<GameBackendServiceException> i_onError) {
            if (this.adapter == null) {
                i_onError(new GameBackendServiceException("Common module adapter is not set."));
                return;
            }
            if (!GameBackend.AuthenticationModule.IsAuthenticated) {
                i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
                return;
            }


            this.adapter.GetApplicationSettings(i_applicationID, i_onSuccess, i_onError);
        }

        public void GetClientIP(string i_callbackPayload, Action<string, string> i_onSuccess, Action<GameBackendServiceException> i_onError) {
            if (this.adapter == null) {
                i_onError(new GameBackendServiceException("Common module adapter is not set."));
                return;
            }
            if (!GameBackend.AuthenticationModule.IsAuthenticated) {
                i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
                return;
            }

            this.adapter.GetClientIP(i_callbackPayload, i_onSuccess, i_onError);
        }

        /// <summary>
        /// Set in Awake and cleared in Destroy; while it is null every query fails through
        /// i_onError.
        /// </summary>
        private ICommonRemoteAdapter adapter;
    }
}
