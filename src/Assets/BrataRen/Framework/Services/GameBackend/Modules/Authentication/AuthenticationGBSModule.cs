/*
 * Game backend module that owns a single authentication adapter and forwards calls to it. Awake
 * reads the adapter type from the context and builds the adapter through
 * AuthenticationRemoteAdapterFactory; Start only changes the status; Destroy drops the adapter.
 * Calls made before Awake or after Destroy go straight to the error callback. A finished
 * authentication is also broadcast as a success or error event after the caller's callback has
 * run.
 */
using System;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Context;

namespace BrataRen.Framework.Services.GameBackend.Authentication
{
    public class AuthenticationGBSModule : AbstractGameBackendServiceModule
    {
        private IAuthenticationRemoteAdapter adapter;
        /// <summary>
        /// False whenever there is no adapter, so it reads false before Awake and after Destroy,
        /// whatever the backend state.
        /// </summary>
        public bool IsAuthenticated
        {
            get
            {
                return adapter != null && adapter.IsAuthenticated;
            }
        }

        public override void Awake()
        {
            // The as cast turns a non-string value into null, and a null type makes the factory
            // fall back to the mock adapter.
            string adapterType = Context.Context.GetInstance().GetData("ctx/gamebackend", "gameBackendAdapter") as string;
            adapter = AuthenticationRemoteAdapterFactory.GetAuthenticationAdapter(adapterType);
            status = EnumModuleStatus.AWAKE;
            if (logger != null)
            {
                logger.Info("GameBackendService Authentication module is awake!");
            }
        }

        public override void Start()
        {
            status = EnumModuleStatus.STARTED;
            if (logger != null)
            {
                logger.Info("GameBackendService Authentication module is started!");
            }
        }

        public override void Destroy()
        {
            adapter = null;
            status = EnumModuleStatus.DESTROYED;
            if (logger != null)
            {
                logger.Info("GameBackendService Authentication module is destroyed!");
            }
        }

        /// <summary>
        /// Reports failure through i_onError rather than by throwing.
        /// </summary>
        public void Authenticate(Action i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            if (adapter == null)
            {
                i_onError(new GameBackendServiceException("Authentication adapter is not set. Try again later."));
                return;
            }
            // Each wrapper calls the caller's callback before dispatching its event, so an
            // exception thrown inside the callback prevents the event from being sent.
            adapter.Authenticate(
                new Action(() => {
                    i_onSuccess();
                    EventDispatcher.DispatchEvent("ggevent-gbs-auth-success", null);
                }),
                new Action<GameBackendServiceException>((GameBackendServiceException ex) => {
                    i_onError(ex);
                    EventDispatcher.DispatchEvent("ggevent-gbs-auth-error", null);
                })
            );
        }

        /// <summary>
        /// Unlike Authenticate, no event is dispatched; the adapter receives the caller's callbacks
        /// unchanged.
        /// </summary>
        public void IsPlayerActive(Action<bool, string> i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            if (adapter == null)
            {
                i_onError(new GameBackendServiceException("Authentication adapter is not set. Try again later."));
                return;
            }
            adapter.IsPlayerActive(i_onSuccess, i_onError);
        }
    }

}
