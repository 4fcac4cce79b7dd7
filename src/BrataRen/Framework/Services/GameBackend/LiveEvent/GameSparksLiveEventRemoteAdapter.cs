/*
 * Fetches live event data over GameSparks by sending log event requests and reading each reply
 * under result → data. The two fetch methods deserialize the liveEventData node into a LiveEventRO
 * with Newtonsoft.Json, while the active check reads a single boolean flag. On an errored reply,
 * each method wraps the error JSON, as both message and detail, in a GameBackendServiceException
 * for the error callback. No state is kept; each call builds its own request.
 */
using System;
using GameSparks.Core;
using BrataRen.Framework;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.Framework.Services.GameBackend.LiveEvent {
    /// <summary>
    /// Class for requesting GameSparks for LiveEvent related data.
    /// </summary>
    public class GameSparksLiveEventRemoteAdapter : ILiveEventRemoteAdapter {

        /// <summary>
        /// Attempting to get live event data through the GameSparks interface.
        /// </summary>
        /// <param name="i_id">Live event id.</param>
        /// <param name="onSuccess">Success callback.[un-caught exceptions]</param>
        /// <param name="onError">Error callback.[caught exceptions]</param>
        public void GetLiveEvent(string i_id, Action<LiveEventRO> onSuccess, Action<GameBackendServiceException> onError){
            new GameSparks.Api.Requests.LogEventRequest().SetEventKey("liveEventGet")
                .SetEventAttribute("liveEventID", i_id)
                .Send((response) => {
                    if (!response.HasErrors){
                        // The event node is re-serialized to JSON text and then deserialized, so
                        // its property names must line up with LiveEventRO's members.
                        onSuccess(JsonConvert.DeserializeObject<LiveEventRO>(
                        response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("liveEventData").JSON)
                    );
                    }
                    else {
                        onError(new GameBackendServiceException("Cannot get live event data. Error details: " + response.Errors.JSON, response.Errors.JSON));
                    }
            });
        }

        /// <summary>
        /// Sends the running build's Application.version as the appVersion attribute, with no event
        /// ID. The reply's liveEventData node is parsed the same way as in GetLiveEvent.
        /// </summary>
        public void GetActiveLiveEvent(Action<LiveEventRO> onSuccess, Action<GameBackendServiceException> onError){
            new GameSparks.Api.Requests.LogEventRequest().SetEventKey("liveEventGetActive")
                .SetEventAttribute("appVersion", Application.version)
                .Send((response) => {
                    if (!response.HasErrors){
                        onSuccess(JsonConvert.DeserializeObject<LiveEventRO>(
                        response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("liveEventData").JSON)
                    );
                    }
                    else {
                        onError(new GameBackendServiceException("Cannot get active live event data. Error details: " + response.Errors.JSON, response.Errors.JSON));
                    }
            });
        }

        /// <summary>
        /// Method for checking if live event is active through the GameSparks interface.
        /// </summary>
        /// <param name="i_id">Live event id.</param>
        /// <param name="onSuccess">Success callback.[un-caught exceptions]</param>
        /// <param name="onError">Error callback.[caught exceptions]</param>
        public void IsLiveEventActive(string i_id, Action<bool> onSuccess, Action<GameBackendServiceException> onError){
            new GameSparks.Api.Requests.LogEventRequest().SetEventKey("liveEventIsActive")
                .SetEventAttribute("liveEventID", i_id)
                .Send((response) => {
                    if (!response.HasErrors){
                        bool? result = response.ScriptData.GetGSData("result").GetGSData("data").GetBoolean("isActive");
                        // A null isActive value counts as false, so onSuccess receives true only
                        // for an explicit true.
                        onSuccess(result.HasValue && result.Value);
                    }
                    else {
                        onError(new GameBackendServiceException("Cannot get live event is active flag. Error details: " + response.Errors.JSON, response.Errors.JSON));
                    }
            });
        }
    }
}
