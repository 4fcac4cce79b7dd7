/*
 * Gives game code live event queries through an adapter picked in Awake from the context entry
 * "ctx/gamebackend"/"gameBackendAdapter". Each query checks that the adapter is set, then that the
 * authentication module reports IsAuthenticated. On either failure it calls i_onError once and
 * returns without contacting the adapter. Otherwise it forwards its arguments and callbacks
 * unchanged, so results and backend errors come from the adapter. LiveEventGBSModuleConsts
 * collects the GameSparks event and attribute names that the GameSparks adapter writes out as
 * literal strings.
 */
using System;
using GameSparks.Core;
using BrataRen.Framework.Context;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.GameBackend.LiveEvent {
    /// <summary>
    /// LiveEvent module for GameBackend Service.
    /// </summary>
    public class LiveEventGBSModule : AbstractGameBackendServiceModule {
        public override void Awake() {
            // The as cast yields null for a missing or non-string entry, and the factory then
            // returns the mock adapter.
            string adapter_type = Context.Context.GetInstance().GetData("ctx/gamebackend", "gameBackendAdapter") as string;
            // Awake must run before any query; until then adapter is null and every query fails
            // with "LiveEvent module adapter is not set."
            this.adapter = LiveEventRemoteAdapterFactory.GetLiveEventBakendServiceAdapter(adapter_type);
            this.status = EnumModuleStatus.AWAKE;
            if (this.logger != null) {
                this.logger.Info("GameBackendService LiveEvent module is awake!");
            }
        }

        public override void Start() {
            this.status = EnumModuleStatus.STARTED;
            if (this.logger != null) {
                this.logger.Info("GameBackendService LiveEvent module is started!");
            }
        }

        /// <summary>
        /// Clearing the adapter makes later queries fail through i_onError instead of reaching the
        /// backend.
        /// </summary>
        public override void Destroy() {
            this.adapter = null;
            this.status = EnumModuleStatus.DESTROYED;
            if (this.logger != null) {
                this.logger.Info("GameBackendService LiveEvent module is destroyed!");
            }
        }

        /// <summary>
        /// Get live event data for LiveEvent with given ID.
        /// </summary>
        /// <param name="i_id">Live event id.</param>
        /// <param name="i_onSuccess">Action to be called on Successful response.</param>
        /// <param name="i_onError">Action to be called when error is returned.</param>
        public void GetLiveEvent(string i_id, Action<LiveEventRO> i_onSuccess, Action<GameBackendServiceException> i_onError){
            // The adapter is checked before authentication, so a module that has not woken reports
            // the missing adapter even when the user is also unauthenticated.
            if (this.adapter == null) {
                i_onError(new GameBackendServiceException("LiveEvent module adapter is not set."));
                return;
            }
            // Authentication is read on every call rather than cached, so a session that ends
            // between calls is caught at once.
            if (!GameBackend.AuthenticationModule.IsAuthenticated) {
                i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
                return;
            }
            // The ID is passed as given, null or empty included; the adapter decides what such an
            // ID returns.
            this.adapter.GetLiveEvent(i_id, i_onSuccess, i_onError);
        }

        /// <summary>
        /// Get active live event data.
        /// </summary>
        /// <param name="i_onSuccess">Success callback.[un-caught exceptions]</param>
        /// <param name="i_onError">Error callback.[caught exceptions]</param>
        public void GetActiveLiveEvent(Action<LiveEventRO> i_onSuccess, Action<GameBackendServiceException> i_onError){
            if (this.adapter == null) {
                i_onError(new GameBackendServiceException("LiveEvent module adapter is not set."));
                return;
            }
            if (!GameBackend.AuthenticationModule.IsAuthenticated) {
                i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
                return;
            }
            // No ID is needed here; the adapter decides which event is active.
            this.adapter.GetActiveLiveEvent(i_onSuccess, i_onError);
        }

        /// <summary>
        /// Check if the given live event is active
        /// </summary>
        /// <param name="i_id">Live event ID.</param>
        /// <param name="i_onSuccess">Success callback.[un-caught exceptions]</param>
        /// <param name="i_onError">Error callback.[caught exceptions]</param>
        public void IsLiveEventActive(string i_id, Action<bool> i_onSuccess, Action<GameBackendServiceException> i_onError){
            if (this.adapter == null) {
                i_onError(new GameBackendServiceException("LiveEvent module adapter is not set."));
                return;
            }
            if (!GameBackend.AuthenticationModule.IsAuthenticated) {
                i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
                return;
            }
            this.adapter.IsLiveEventActive(i_id, i_onSuccess, i_onError);
        }

        /// <summary>
        /// Set only in Awake and cleared in Destroy; its null state is what the guard in each query
        /// tests.
        /// </summary>
        private ILiveEventRemoteAdapter adapter;
    }

    /// <summary>
    /// These constants repeat the strings written out in GameSparksLiveEventRemoteAdapter, which
    /// does not reference them. A renamed server event or attribute must therefore be changed in
    /// both places.
    /// </summary>
    public class LiveEventGBSModuleConsts {
        public static class GSEvent {
            /// <summary>
            /// Names follow the pattern EVENT__ATTR__NAME: each such constant is an attribute key
            /// sent with the event named by the matching EVENT constant.
            /// </summary>
            public const string LIVE_EVENT_CREATE                              = "liveEventCreate";
            public const string LIVE_EVENT_CREATE__ATTR__ID                    = "liveEventID";
            public const string LIVE_EVENT_CREATE__ATTR__DATA                  = "liveEventData";

            public const string LIVE_EVENT_GET                                 = "liveEventGet";
            public const string LIVE_EVENT_GET__ATTR__ID                       = "liveEventID";

            public const string LIVE_EVENT_GET_ACTIVE                          = "liveEventGetActive";
            public const string LIVE_EVENT_GET_ACTIVE__ATTR__APPVERSION        = "appVersion";

            public const string LIVE_EVENT_IS_ACTIVE                           = "liveEventIsActive";
            public const string LIVE_EVENT_IS_ACTIVE__ATTR__ID                 = "liveEventID";
            /// <summary>
            /// isActive is a key read from the reply's data, not an attribute sent with the
            /// request.
            /// </summary>
            public const string LIVE_EVENT_IS_ACTIVE__ATTR__IS_ACTIVE_FLAG     = "isActive";

            public const string LIVE_EVENT_UPDATE                              = "liveEventUpdate";
            public const string LIVE_EVENT_UPDATE__ATTR__ID                    = "liveEventID";
            public const string LIVE_EVENT_UPDATE__ATTR__DATA                  = "liveEventData";
        }
    }
}
