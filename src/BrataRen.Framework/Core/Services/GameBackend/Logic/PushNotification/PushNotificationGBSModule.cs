using System;

namespace BrataRen.Framework.Services.GameBackend.PushNotification
{
    /// <summary>
    /// PushNotification module instance for the new expanded module concept.
    /// Access point for all push-notifications related GBS function calls.
    /// </summary>
    public class PushNotificationGBSModule : AbstractGameBackendServiceModule
    {
        /// <summary>
        /// Adapter instance for the module.
        /// </summary>
        private IPushNotificationRemoteAdapter adapter;

        public override void Awake()
        {
            // The `as string` cast yields null for a non-string value, and the factory then falls
            // back to the mock adapter.
            string adapterMode = Context.Context.GetInstance().GetData("ctx/gamebackend", "gameBackendAdapter") as string;
            adapter = PushNotificationRemoteAdapterFactory.GetPushNotificationAdapter(adapterMode);

            status = EnumModuleStatus.AWAKE;

            if (logger != null)
            {
                logger.Info("GameBackendService PushNotification module is awake!");
            }
        }

        public override void Start()
        {
            status = EnumModuleStatus.STARTED;

            if (logger != null)
            {
                logger.Info("GameBackendService PushNotification module is started!");
            }
        }

        public override void Destroy()
        {
            // Without an adapter, later RegisterClient calls fail through i_onError and never
            // reach the backend.
            adapter = null;

            status = EnumModuleStatus.DESTROYED;

            if (logger != null)
            {
                logger.Info("GameBackendService PushNotification module is destroyed!");
            }
        }

        /// <summary>
        /// Call this method when your game starts
        /// or when the push id changes
        /// </summary>
        /// <param name="i_pushId">The platform specific push notification registration ID (GCM / APNS).</param>
        /// <param name="i_onSuccess">success callback.</param>
        /// <param name="i_onError">error callback.</param>
        public void RegisterClient(string i_pushId, Action<string> i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            // Failures are reported through i_onError rather than thrown, so i_onError must not be
            // null. The adapter check runs before the authentication check.
            if (adapter == null)
            {
                i_onError.Invoke(new GameBackendServiceException("PushNotification module adapter is not set."));
                return;
            }

            if (!GameBackend.AuthenticationModule.IsAuthenticated)
            {
                i_onError.Invoke(new GameBackendServiceException("You must authenticate to the backend service first"));
                return;
            }

            adapter.RegisterClient(i_pushId, i_onSuccess, i_onError);
        }
    }
}
