// Part of the GameSparks stand-in (no GameSparks server): the default GS.Handler, answering in process, in the
// shape of the game's cloud code ("scriptData.result" = { status, type, data }) for the event keys that the code
// sends. Players and their saved data live in memory for the run. A server stand-in replaces GS.Handler.
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;

namespace GameSparks.Core
{
    public static class GSInProcessBackend
    {
        static readonly Dictionary<string, string> s_PlayerByDevice = new Dictionary<string, string>();
        static readonly Dictionary<string, Dictionary<string, string>> s_GameData = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>Saved game data of one Servogram user id, as the event keys getGameData/setGameData keep it.</summary>
        public static Dictionary<string, string> GameDataOf(string servogramUserId)
        {
            Dictionary<string, string> data;
            if (!s_GameData.TryGetValue(servogramUserId, out data)) s_GameData[servogramUserId] = data = new Dictionary<string, string>();
            return data;
        }

        public static void Reset()
        {
            s_PlayerByDevice.Clear();
            s_GameData.Clear();
        }

        public static void Answer(GSRequestData request, Action<GSData> respond)
        {
            string requestClass = request.GetString("@class") ?? "";
            var response = new Dictionary<string, object> { { "@class", requestClass.Replace("Request", "Response") } };
            if (requestClass == ".DeviceAuthenticationRequest") Authenticate(request, response);
            else if (requestClass == ".LogEventRequest") LogEvent(request, response);
            else response["error"] = Error("@class", "UNRECOGNISED");
            respond(new GSData(response));
        }

        static void Authenticate(GSRequestData request, Dictionary<string, object> response)
        {
            string deviceId = request.GetString("deviceId");
            if (string.IsNullOrEmpty(deviceId))
            {
                response["error"] = Error("deviceId", "REQUIRED");
                return;
            }
            string userId;
            bool newPlayer = !s_PlayerByDevice.TryGetValue(deviceId, out userId);
            if (newPlayer) s_PlayerByDevice[deviceId] = userId = Guid.NewGuid().ToString("N").Substring(0, 24);
            response["authToken"] = Guid.NewGuid().ToString();
            response["displayName"] = "";
            response["newPlayer"] = newPlayer;
            response["userId"] = userId;
        }

        static void LogEvent(GSRequestData request, Dictionary<string, object> response)
        {
            string key = request.GetString("eventKey");
            string user = request.GetString("servogramUserID");
            var data = new Dictionary<string, object>();
            string type = "ok";
            switch (key)
            {
                case "mapUserWithServogram":
                case "setGameData":
                case "setGameDataPartially":
                    if (key != "mapUserWithServogram")
                    {
                        if (user == null) { response["error"] = Error("servogramUserID", "REQUIRED"); return; }
                        string dataKey = request.GetString("dataKey");
                        string value = request.GetString("dataValue");
                        Dictionary<string, string> store = GameDataOf(user);
                        string old;
                        store[dataKey] = key == "setGameDataPartially" && store.TryGetValue(dataKey, out old) ? Merge(old, value) : value;
                    }
                    break;
                case "getGameData":
                    {
                        if (user == null) { response["error"] = Error("servogramUserID", "REQUIRED"); return; }
                        string dataKey = request.GetString("dataKey");
                        string value;
                        data[dataKey] = GameDataOf(user).TryGetValue(dataKey, out value) ? value : null;
                    }
                    break;
                case "syncDataWithFacebookAuth":
                    if (user == null) { response["error"] = Error("servogramUserID", "REQUIRED"); return; }
                    foreach (KeyValuePair<string, string> kv in GameDataOf(user)) data[kv.Key] = kv.Value;
                    break;
                case "isPlayerActive":
                    data["isActive"] = true;
                    break;
                case "fixDeviceMappings":
                    type = "WARNING_MAPPING_NOT_REQUIRED";
                    break;
                case "pushNotificationsRegisterClient":
                    data["registrationId"] = "standin-" + request.GetString("clientPlatform") + "-" + request.GetString("pushID");
                    break;
                case "getCurrentServerUTC":
                    long ms = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    data["callbackPayload"] = request.GetString("callbackPayload");
                    data["serverUTCAsS"] = ms / 1000.0;
                    data["serverUTCAsMS"] = (double)ms;
                    break;
                case "getClientIP":
                    data["callbackPayload"] = request.GetString("callbackPayload");
                    data["clientIP"] = "127.0.0.1";
                    break;
                case "commonGetApplicationSettings":
                    data["settings"] = new Dictionary<string, object> { { "CurrentVersion", Application.version }, { "ForceUpdate", false }, { "DataMap", new Dictionary<string, object>() } };
                    break;
                case "liveEventIsActive":
                    data["isActive"] = false;
                    break;
                case "liveEventGet":
                case "liveEventGetActive":
                    response["error"] = Error("liveEvent", "NOT_FOUND"); // no live event runs in process
                    return;
                case "ADHOC_mdSocialEnableSocialModuleForPlayer":
                    data["responseData"] = new Dictionary<string, object>();
                    break;
                default:
                    response["error"] = Error("eventKey", "NOT_FOUND");
                    return;
            }
            var result = new Dictionary<string, object> { { "status", "ok" }, { "type", type }, { "data", data } };
            response["scriptData"] = new Dictionary<string, object> { { "result", result } };
        }

        static Dictionary<string, object> Error(string field, string reason) { return new Dictionary<string, object> { { field, reason } }; }

        /// <summary>Merges the keys of a partial JSON object into the stored one (a value that is not an object replaces it).</summary>
        static string Merge(string stored, string partial)
        {
            var a = Json.Deserialize(stored) as Dictionary<string, object>;
            var b = Json.Deserialize(partial) as Dictionary<string, object>;
            if (a == null || b == null) return partial;
            foreach (KeyValuePair<string, object> kv in b) a[kv.Key] = kv.Value;
            return Json.Serialize(a);
        }
    }
}
