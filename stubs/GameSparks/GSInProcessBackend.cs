// Part of the GameSparks stand-in (no GameSparks server): the default GS.Handler, answering in process, in the
// shape of the game's cloud code ("scriptData.result" = { status, type, data }) for the event keys that the code
// sends. Players, their saved data, Facebook links and push ids live in memory and, as a real server keeps them, in a
// file (Stubs.Servers.StandInState) that the run's first request reads, so a restart or another device on the same
// state folder finds them (a player who syncs with a Facebook
// stand-in token that another player synced with first shares that player's data from then on); the application settings come from
// ApplicationSettings.json beside this file, the live events (ids, rewards, start and end) from LiveEvents.json beside
// it. A server stand-in replaces GS.Handler.
using System;
using System.Collections.Generic;
using System.IO;
using Facebook.MiniJSON;
using Newtonsoft.Json;
using UnityEngine;

namespace GameSparks.Core
{
    public static class GSInProcessBackend
    {
        static readonly Dictionary<string, string> s_PlayerByDevice = new Dictionary<string, string>();
        static readonly Dictionary<string, Dictionary<string, string>> s_GameData = new Dictionary<string, Dictionary<string, string>>();
        // Facebook user id -> the Servogram user that first synced with it; a Servogram user -> the one whose data it shares.
        static readonly Dictionary<string, string> s_PlayerByFacebook = new Dictionary<string, string>();
        static readonly Dictionary<string, string> s_SharedWith = new Dictionary<string, string>();
        static readonly Dictionary<string, string> s_PushIds = new Dictionary<string, string>();
        static bool s_Loaded;

        /// <summary>What the server keeps across runs: the dictionaries above.</summary>
        [JsonObject(MemberSerialization.OptIn)]
        sealed class Kept
        {
            [JsonProperty] Dictionary<string, string> PlayerByDevice { get { return s_PlayerByDevice; } }
            [JsonProperty] Dictionary<string, Dictionary<string, string>> GameData { get { return s_GameData; } }
            [JsonProperty] Dictionary<string, string> PlayerByFacebook { get { return s_PlayerByFacebook; } }
            [JsonProperty] Dictionary<string, string> SharedWith { get { return s_SharedWith; } }
            [JsonProperty] Dictionary<string, string> PushIds { get { return s_PushIds; } }
        }

        /// <summary>The push id that a Servogram user id's client registered (pushNotificationsRegisterClient), or null.</summary>
        public static string PushIdOf(string servogramUserId) { string id; return s_PushIds.TryGetValue(servogramUserId, out id) ? id : null; }

        /// <summary>Saved game data of one Servogram user id, as the event keys getGameData/setGameData keep it (once the
        /// user synced with a Facebook account that another user synced with first, that user's data).</summary>
        public static Dictionary<string, string> GameDataOf(string servogramUserId)
        {
            Dictionary<string, string> data;
            string owner;
            if (s_SharedWith.TryGetValue(servogramUserId, out owner)) servogramUserId = owner;
            if (!s_GameData.TryGetValue(servogramUserId, out data)) s_GameData[servogramUserId] = data = new Dictionary<string, string>();
            return data;
        }

        /// <summary>How far the server's clock runs ahead of the machine's: time passing, as a test's own call sets it.</summary>
        public static TimeSpan ClockAhead;

        static DateTimeOffset Now { get { return DateTimeOffset.UtcNow + ClockAhead; } }

        public static void Reset()
        {
            s_PlayerByDevice.Clear();
            s_GameData.Clear();
            s_PlayerByFacebook.Clear();
            s_SharedWith.Clear();
            s_PushIds.Clear();
        }

        public static void Answer(GSRequestData request, Action<GSData> respond)
        {
            if (!s_Loaded) Stubs.Servers.StandInState.Load(new Kept(), "gamesparks");
            s_Loaded = true;
            string requestClass = request.GetString("@class") ?? "";
            var response = new Dictionary<string, object> { { "@class", requestClass.Replace("Request", "Response") } };
            if (requestClass == ".DeviceAuthenticationRequest") Authenticate(request, response);
            else if (requestClass == ".LogEventRequest") LogEvent(request, response);
            else response["error"] = Error("@class", "UNRECOGNISED");
            Stubs.Servers.StandInState.Save(new Kept(), "gamesparks");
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
                    {
                        if (user == null) { response["error"] = Error("servogramUserID", "REQUIRED"); return; }
                        string facebookId = Facebook.Unity.FBStandIn.UserIdOfToken(request.GetString("accessToken"));
                        string first = null;
                        if (facebookId != null && !s_PlayerByFacebook.TryGetValue(facebookId, out first)) s_PlayerByFacebook[facebookId] = user;
                        else if (first != null && first != user) s_SharedWith[user] = first;
                    }
                    foreach (KeyValuePair<string, string> kv in GameDataOf(user)) data[kv.Key] = kv.Value;
                    break;
                case "isPlayerActive":
                    data["isActive"] = true;
                    break;
                case "fixDeviceMappings":
                    type = "WARNING_MAPPING_NOT_REQUIRED";
                    break;
                case "pushNotificationsRegisterClient":
                    s_PushIds[user] = request.GetString("pushID");
                    data["registrationId"] = "standin-" + request.GetString("clientPlatform") + "-" + request.GetString("pushID");
                    break;
                case "getCurrentServerUTC":
                    long ms = Now.ToUnixTimeMilliseconds();
                    data["callbackPayload"] = request.GetString("callbackPayload");
                    data["serverUTCAsS"] = ms / 1000.0;
                    data["serverUTCAsMS"] = (double)ms;
                    break;
                case "getClientIP":
                    data["callbackPayload"] = request.GetString("callbackPayload");
                    data["clientIP"] = "127.0.0.1";
                    break;
                case "commonGetApplicationSettings":
                    {
                        Dictionary<string, object> settings = ApplicationSettingsOf(request.GetString("appID"));
                        if (settings == null) { response["error"] = Error("appID", "NOT_FOUND"); return; }
                        data["settings"] = settings;
                    }
                    break;
                case "liveEventIsActive":
                    data["isActive"] = LiveEventOf(request.GetString("liveEventID"), true) != null;
                    break;
                case "liveEventGet":
                case "liveEventGetActive":
                    {
                        Dictionary<string, object> liveEvent = LiveEventOf(key == "liveEventGet" ? request.GetString("liveEventID") : null, key == "liveEventGetActive");
                        if (liveEvent == null) { response["error"] = Error("liveEvent", "NOT_FOUND"); return; }
                        data["liveEventData"] = liveEvent;
                    }
                    break;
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

        /// <summary>A JSON file beside this file (or the file named by the setting), read anew for each request.</summary>
        static object DataFile(string name, string setting)
        {
            string path = Environment.GetEnvironmentVariable(setting);
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); string.IsNullOrEmpty(path) && d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "stubs", "GameSparks", name);
                if (File.Exists(candidate)) path = candidate;
            }
            return path != null && File.Exists(path) ? Json.Deserialize(File.ReadAllText(path)) : null;
        }

        /// <summary>A live event of LiveEvents.json beside this file (or the file named by GAMESPARKS_LIVE_EVENTS_FILE): the
        /// one of that id (any, when id is null); when running is asked, only one active now, between its start and end.</summary>
        static Dictionary<string, object> LiveEventOf(string id, bool running)
        {
            long now = Now.ToUnixTimeSeconds();
            foreach (object e in DataFile("LiveEvents.json", "GAMESPARKS_LIVE_EVENTS_FILE") as List<object> ?? new List<object>())
            {
                var liveEvent = e as Dictionary<string, object>;
                if (liveEvent == null || (id != null && !Equals(liveEvent["ID"], id))) continue;
                if (!running || (Equals(liveEvent["IsActive"], true) && Convert.ToInt64(liveEvent["StartDateTimestamp"]) <= now && now < Convert.ToInt64(liveEvent["EndDateTimestamp"]))) return liveEvent;
            }
            return null;
        }

        /// <summary>The remote settings of an application, from ApplicationSettings.json beside this file (or the file named by
        /// GAMESPARKS_SETTINGS_FILE): CurrentVersion, DataMap, and ForceUpdate when this build is older than MinimumVersion.</summary>
        static Dictionary<string, object> ApplicationSettingsOf(string appId)
        {
            var all = DataFile("ApplicationSettings.json", "GAMESPARKS_SETTINGS_FILE") as Dictionary<string, object>;
            object app;
            if (all == null || appId == null || !all.TryGetValue(appId, out app) || !(app is Dictionary<string, object>)) return null;
            var entry = (Dictionary<string, object>)app;
            object current, minimum, dataMap;
            entry.TryGetValue("MinimumVersion", out minimum);
            return new Dictionary<string, object>
            {
                { "CurrentVersion", entry.TryGetValue("CurrentVersion", out current) ? current : Application.version },
                { "ForceUpdate", minimum != null && Stubs.Servers.StudioRest.CompareVersions(Application.version, minimum.ToString()) < 0 },
                { "DataMap", entry.TryGetValue("DataMap", out dataMap) ? dataMap : new Dictionary<string, object>() },
            };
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
