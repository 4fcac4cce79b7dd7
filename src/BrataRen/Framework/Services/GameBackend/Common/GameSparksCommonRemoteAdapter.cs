/*
 * Sends GameSparks log event requests to carry out the common queries, each keyed by an event name
 * with its attributes. Each reply is read from the script data path result → data. On a reply
 * without errors, the extracted values go to the success callback. On an errored reply, the error
 * JSON is wrapped in a GameBackendServiceException, both in the message and as its second
 * argument. Each call builds a fresh request, so the adapter keeps no state between calls.
 */
using System;
using GameSparks.Core;
using BrataRen.Framework;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.GameBackend.Common {
    public class GameSparksCommonRemoteAdapter : ICommonRemoteAdapter {
        public void GetCurrentServerUTC(string i_callbackPayload, Action<string, double?, double?> i_onSuccess, Action<GameBackendServiceException> i_onError) {
            // The payload goes to the server and is read back from the reply, so the caller can
            // match a reply to its request.
            new GameSparks.Api.Requests.LogEventRequest().SetEventKey("getCurrentServerUTC")
                .SetEventAttribute("callbackPayload", i_callbackPayload)
                .Send((response) => {
                    if (!response.HasErrors){
                        string callbackPayload = response.ScriptData.GetGSData("result").GetGSData("data").GetString("callbackPayload");
                        // Seconds and milliseconds come from two separate reply fields as nullable
                        // doubles; neither is derived from the other here.
                        double? serverSecondsUTC = response.ScriptData.GetGSData("result").GetGSData("data").GetDouble("serverUTCAsS");
                        double? serverMiliSecondsUTC = response.ScriptData.GetGSData("result").GetGSData("data").GetDouble("serverUTCAsMS");
                        i_onSuccess(callbackPayload, serverSecondsUTC, serverMiliSecondsUTC);
                    }
                    else {
                        i_onError(new GameBackendServiceException("Error received from GameSparks event \"getCurrentServerUTC\". Error details: " + response.Errors.JSON, response.Errors.JSON));
                    }
            });
        }
        public void GetApplicationSettings(string i_applicationID, Action<RemoteAppSettings> i_onSuccess, Action<GameBackendServiceException> i_onError) {
            new GameSparks.Api.Requests.LogEventRequest().SetEventKey("commonGetApplicationSettings")
                .SetEventAttribute("appID", i_applicationID)
                .Send((response) => {
                    if (!response.HasErrors){
                        // The settings node is turned back into JSON text and deserialized with
                        // Newtonsoft.Json. Its property names must therefore match CurrentVersion,
                        // ForceUpdate and DataMap; Newtonsoft matches them case-insensitively by
                        // default.
                        RemoteAppSettings data = Newtonsoft.Json.JsonConvert.DeserializeObject<RemoteAppSettings>(response.ScriptData.GetGSData("result").GetGSData("data").GetGSData("settings").JSON);
                        i_onSuccess(data);
                    }
                    else {
                        i_onError(new GameBackendServiceException("Error received from GameSparks event \"commonGetApplicationSettings\". Error details: " + response.Errors.JSON, response.Errors.JSON));
                    }
            });
        }

        public void GetClientIP(string i_callbackPayload, Action<string, string> i_onSuccess, Action<GameBackendServiceException> i_onError) {
            // Unlike GetCurrentServerUTC, this request carries no attributes. The payload never
            // reaches the server; it is returned from the closure captured at call time.
            new GameSparks.Api.Requests.LogEventRequest().SetEventKey("getClientIP")
                .Send((GameSparks.Api.Responses.LogEventResponse response) => {
                    if (!response.HasErrors){
                        string callbackPayload = i_callbackPayload;
                        string clientIp = response.ScriptData.GetGSData("result").GetGSData("data").GetString("clientIP");
                        i_onSuccess(callbackPayload, clientIp);
                    }
                    else {
                        i_onError(new GameBackendServiceException("Error received from GameSparks event \"getClientIP\". Error details: " + response.Errors.JSON, response.Errors.JSON));
                    }
            });
        }
    }
}
