/*
 * Guards access to remote key-value persistence. Every read, write, partial write, clear and
 * Facebook sync checks that an adapter exists and that the authentication module reports
 * IsAuthenticated, then forwards all arguments and callbacks unchanged to the adapter. The adapter
 * is created in Awake from the "ctx/gamebackend"/"gameBackendAdapter" context entry and dropped in
 * Destroy. Calls made outside that window therefore receive an error through i_onError. Overloads
 * with and without a namespace argument map to the matching adapter overloads, and the Namespace
 * property reaches straight into the adapter.
 */
using System;
using BrataRen.Framework.Context;

namespace BrataRen.Framework.Services.GameBackend.Persistency {
    public class PersistencyGBSModule : AbstractGameBackendServiceModule {
        /// <summary>
        /// Requires Awake to have run and Destroy not to have: both accessors dereference adapter
        /// directly, which throws NullReferenceException while it is null.
        /// </summary>
        public string Namespace {
            get => adapter.Namespace;
            set => adapter.Namespace = value;
        }
        public override void Awake() {
            string adapter_type = Context.Context.GetInstance().GetData("ctx/gamebackend",
                "gameBackendAdapter") as string;
            // Each Awake installs a new adapter instance; with the mock, this starts from an empty
            // store and a null Namespace.
            adapter = PersistencyRemoteAdapterFactory.GetPersistencyAdapter(adapter_type);
            status = EnumModuleStatus.AWAKE;

            if (logger != null) {
                logger.Info("GameBackendService Persistency module is awake!");
            }
        }

        public override void Start() {
            status = EnumModuleStatus.STARTED;

            if (logger != null) {
                logger.Info("GameBackendService Persistency module is started!");
            }
        }

        public override void Destroy() {
            // Dropping the adapter also drops its Namespace setting, so a later Awake must set it
            // again.
            adapter = null;
            status = EnumModuleStatus.DESTROYED;

            if (logger != null) {
                logger.Info("GameBackendService Persistency module is destroyed!");
            }
        }

        public void ClearData(string i_dataKey, string i_dataNamespace, Action i_onSuccess,
            Action<GameBackendServiceException> i_onError) {
            // The adapter is checked before authentication, so a module that has not woken reports
            // the missing adapter even for an unauthenticated user.
            if (adapter == null) {
                i_onError(new GameBackendServiceException("Persistency module adapter is not set."));
                return;
            }

            // Authentication is read on every call rather than cached, so a session that ends
            // between calls is caught at once.
            if (!GameBackend.AuthenticationModule.IsAuthenticated) {
                i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
                return;
            }

            // i_dataNamespace may be null; with the mock, null falls back to the adapter's
            // Namespace.
            adapter.ClearData(i_dataKey, i_dataNamespace, i_onSuccess, i_onError);
        }

        public void ClearData(string i_dataKey, Action i_onSuccess, Action<GameBackendServiceException> i_onError) {
            if (adapter == null) {
                i_onError(new GameBackendServiceException("Persistency module adapter is not set."));
                return;
            }

            if (!GameBackend.AuthenticationModule.IsAuthenticated) {
                i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
                return;
            }

            // Without a namespace argument the adapter gets only the key; the mock then uses the
            // raw key, ignoring Namespace.
            adapter.ClearData(i_dataKey, i_onSuccess, i_onError);
        }

        public void GetData(string i_dataKey, string i_dataNamespace, Action<string, string, string> i_onSuccess,
            Action<GameBackendServiceException> i_onError) {
            if (adapter == null) {
                i_onError(new GameBackendServiceException("Persistency module adapter is not set."));
                return;
            }

            if (!GameBackend.AuthenticationModule.IsAuthenticated) {
                i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
                return;
            }

            // On success the callback receives namespace, key and value; with the mock, a missing
            // key yields a null value rather than an error.
            adapter.GetData(i_dataKey, i_dataNamespace, i_onSuccess, i_onError);
        }

        public void GetData(string i_dataKey, Action<string, string> i_onSuccess,
            Action<GameBackendServiceException> i_onError) {
            if (adapter == null) {
                i_onError(new GameBackendServiceException("Persistency module adapter is not set."));
                return;
            }

            if (!GameBackend.AuthenticationModule.IsAuthenticated) {
                i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
                return;
            }

            // With the mock, the callback receives the raw key and its value, or null if nothing
            // is stored under it.
            adapter.GetData(i_dataKey, i_onSuccess, i_onError);
        }

        public void SetData(string i_dataKey, string i_dataValue, string i_dataNamespace, Action i_onSuccess,
            Action<GameBackendServiceException> i_onError) {
            if (adapter == null) {
                i_onError(new GameBackendServiceException("Persistency module adapter is not set."));
                return;
            }

            if (!GameBackend.AuthenticationModule.IsAuthenticated) {
                i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
                return;
            }

            // With the mock, this overwrites any earlier value under the same namespaced key and
            // calls i_onSuccess at once.
            adapter.SetData(i_dataKey, i_dataValue, i_dataNamespace, i_onSuccess, i_onError);
        }

        public void SetData(string i_dataKey, string i_dataValue, Action i_onSuccess,
            Action<GameBackendServiceException> i_onError) {
            if (adapter == null) {
                i_onError(new GameBackendServiceException("Persistency module adapter is not set."));
                return;
            }

            if (!GameBackend.AuthenticationModule.IsAuthenticated) {
                i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
                return;
            }

            // Writes to the raw key, which is a separate entry from the namespaced one even when
            // the key text is the same.
            adapter.SetData(i_dataKey, i_dataValue, i_onSuccess, i_onError);
        }

        public void SetDataPartially(string i_dataKey, string i_dataValue, string dataNamespace, Action i_onSuccess,
            Action<GameBackendServiceException> i_onError) {
            if (adapter == null) {
                i_onError(new GameBackendServiceException("Persistency module adapter is not set."));
                return;
            }

            if (!GameBackend.AuthenticationModule.IsAuthenticated) {
                i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
                return;
            }

            // dataNamespace is forwarded as given; the mock handles this exactly like SetData.
            adapter.SetDataPartially(i_dataKey, i_dataValue, dataNamespace, i_onSuccess, i_onError);
        }

        public void SetDataPartially(string i_dataKey, string i_dataValue, Action i_onSuccess,
            Action<GameBackendServiceException> i_onError) {
            if (adapter == null) {
                i_onError(new GameBackendServiceException("Persistency module adapter is not set."));
                return;
            }

            if (!GameBackend.AuthenticationModule.IsAuthenticated) {
                i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
                return;
            }

            // Forwards to the raw-key partial write; with the mock this is the same as SetData
            // without a namespace.
            adapter.SetDataPartially(i_dataKey, i_dataValue, i_onSuccess, i_onError);
        }

        public void SyncDataWithFacebookAuth(string i_accessToken, Action<System.Collections.Generic.Dictionary<string, string>> i_onSuccess,
            Action<GameBackendServiceException> i_onError) {
            if (adapter == null) {
                i_onError(new GameBackendServiceException("Persistency module adapter is not set."));
                return;
            }
            if (!GameBackend.AuthenticationModule.IsAuthenticated) {
                i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
                return;
            }

            // The token is passed through as given. With the mock, i_onSuccess receives the
            // adapter's whole store.
            adapter.SyncDataWithFacebookAuth(i_accessToken, i_onSuccess, i_onError);
        }

        /// <summary>
        /// Created in Awake and cleared in Destroy; both the guards and the Namespace property
        /// depend on its state.
        /// </summary>
        private IPersistencyRemoteAdapter adapter;
    }
}
