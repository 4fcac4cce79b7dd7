// Stand-in for the game's Nakama server (the one that the NakamaClient package talks to over REST): device and
// Facebook authentication (a Facebook stand-in token), linking Facebook and devices, session refresh (JWT tokens
// signed with the key in Data/nakama.json), the account, users,
// friends (add, list, delete, block, with Nakama's states 0 friend, 1 invite sent, 2 invite received, 3 blocked
// and its notifications -2 request received, -3 request accepted), notifications (list with a cacheable cursor,
// delete), storage objects (read, write with versions and read permissions, list), and the game's RPCs
// (is_child, get_metadata, update_user_stats, update_account, claim_social_reward, send_social_network_invite,
// find_random_suggestions, find_user_by_tag, send_gift, friend_visit). State lives in memory and in a file
// (StandInState) that the next start reads;
// limits, gift ids and the child-flagged player ids come from Data/nakama.json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed partial class NakamaStandInServer : IDisposable
    {
        class Account
        {
            public string Id, Username, DisplayName = "", AvatarUrl = "", DeviceId, CustomId, FacebookId;
            public JObject Metadata = new JObject();
            public DateTime Created = DateTime.UtcNow, Updated = DateTime.UtcNow;
            public int InvitesSent, RewardsClaimed;
            public readonly List<string> GiftRecipients = new List<string>();
            public long ResetDay;
        }

        class Edge { public int State; public DateTime Updated = DateTime.UtcNow; }

        class Notification
        {
            public long Seq;
            public string Id, Subject, Content, SenderId;
            public int Code;
            public DateTime Created = DateTime.UtcNow;
        }

        class StorageObject
        {
            public string Collection, Key, UserId, Value, Version;
            public int Read, Write;
            public DateTime Created = DateTime.UtcNow, Updated = DateTime.UtcNow;
        }

        readonly object m_Lock = new object();
        readonly MiniHttpServer m_Http;
        readonly JObject m_Config;
        readonly string m_ServerKey;
        readonly byte[] m_TokenKey;
        readonly Random m_Random = new Random();
        [JsonProperty] readonly Dictionary<string, Account> m_Accounts = new Dictionary<string, Account>();
        [JsonProperty] readonly Dictionary<string, string> m_AccountByDevice = new Dictionary<string, string>();
        [JsonProperty] readonly Dictionary<string, Dictionary<string, Edge>> m_Edges = new Dictionary<string, Dictionary<string, Edge>>();
        [JsonProperty] readonly Dictionary<string, List<Notification>> m_Notifications = new Dictionary<string, List<Notification>>();
        [JsonProperty] readonly Dictionary<string, StorageObject> m_Storage = new Dictionary<string, StorageObject>();
        [JsonProperty] long m_NotificationSeq;

        public string Host { get { return "127.0.0.1"; } }
        public int Port { get { return m_Http.Port; } }
        public string BaseUrl { get { return m_Http.BaseUrl; } }
        public string ServerKey { get { return m_ServerKey; } }
        public MiniHttpServer Http { get { return m_Http; } }

        public NakamaStandInServer(int port = 0)
        {
            m_Config = StandInData.Json("nakama.json");
            m_ServerKey = (string)m_Config["server_key"] ?? "defaultkey";
            m_TokenKey = Encoding.UTF8.GetBytes((string)m_Config["token_key"] ?? "standin-token-key");
            m_Http = new MiniHttpServer(Handle, port);
            StandInState.Load(this, "nakama");
        }

        public NakamaStandInServer Start() { m_Http.Start(); return this; }
        public void Dispose() { m_Http.Dispose(); }

        #region Dispatch
        HttpResponseData Handle(HttpRequestData request)
        {
            lock (m_Lock)
            {
                HttpResponseData response = Answer(request);
                StandInState.Save(this, "nakama");
                return response;
            }
        }

        HttpResponseData Answer(HttpRequestData request)
        {
            string path = request.Path.TrimEnd('/');
            if (path.StartsWith("/v2/account/authenticate/device")) return AuthenticateDevice(request);
            if (path.StartsWith("/v2/account/authenticate/custom")) return AuthenticateCustom(request);
            if (path.StartsWith("/v2/account/authenticate/facebook")) return AuthenticateFacebook(request);
            if (path == "/v2/account/session/refresh") return Refresh(request);
            if (path == "/healthcheck") return Ok(new JObject());

            Account me = Authorized(request);
            if (me == null) return Error(401, 16, "Auth token invalid");

            if (path == "/v2/account" && request.Method == "GET") return Ok(AccountJson(me));
            if (path == "/v2/account" && request.Method == "PUT") return UpdateAccount(me, Body(request));
            if (path == "/v2/account/session/logout") return Ok(new JObject());
            if (path == "/v2/account/link/facebook") return LinkFacebook(me, Body(request));
            if (path == "/v2/account/unlink/facebook") return UnlinkFacebook(me, Body(request));
            if (path == "/v2/account/link/device") return LinkDevice(me, Body(request));
            if (path == "/v2/user" && request.Method == "GET") return GetUsers(request);
            if (path == "/v2/friend" && request.Method == "GET") return ListFriends(me, request);
            if (path == "/v2/friend" && request.Method == "POST") return AddFriends(me, request);
            if (path == "/v2/friend" && request.Method == "DELETE") return DeleteFriends(me, request);
            if (path == "/v2/friend/block" && request.Method == "POST") return BlockFriends(me, request);
            if (path == "/v2/notification" && request.Method == "GET") return ListNotifications(me, request);
            if (path == "/v2/notification" && request.Method == "DELETE") return DeleteNotifications(me, request);
            if (path == "/v2/storage" && request.Method == "PUT") return WriteStorage(me, Body(request));
            if (path == "/v2/storage" && request.Method == "POST") return ReadStorage(me, Body(request));
            if (path == "/v2/storage/delete" && request.Method == "PUT") return DeleteStorage(me, Body(request));
            if (path.StartsWith("/v2/storage/") && request.Method == "GET") return ListStorage(me, path.Substring("/v2/storage/".Length), request);
            if (path.StartsWith("/v2/rpc/")) return Rpc(me, path.Substring("/v2/rpc/".Length), request);
            return Error(404, 5, "Not found");
        }

        static JObject Body(HttpRequestData request)
        {
            string text = request.BodyText;
            if (string.IsNullOrWhiteSpace(text)) return new JObject();
            return StandInData.Parse(text) as JObject ?? new JObject();
        }

        static HttpResponseData Ok(JToken json) { return HttpResponseData.Text(200, json.ToString(Formatting.None)); }

        static HttpResponseData Error(int status, int code, string message)
        {
            return HttpResponseData.Text(status, new JObject { { "error", message }, { "message", message }, { "code", code } }.ToString(Formatting.None));
        }

        static string Time(DateTime t) { return t.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"); }
        #endregion

        #region Authentication
        HttpResponseData AuthenticateDevice(HttpRequestData request)
        {
            if (!ServerKeyOk(request)) return Error(401, 16, "Server key invalid");
            JObject body = Body(request);
            string deviceId = (string)body["id"];
            if (string.IsNullOrEmpty(deviceId) || deviceId.Length < 10 || deviceId.Length > 128) return Error(400, 3, "Device ID invalid, must be 10-128 bytes.");
            string id;
            bool created = false;
            if (!m_AccountByDevice.TryGetValue(deviceId, out id))
            {
                if (request.QueryValue("create") == "false") return Error(404, 5, "User account not found.");
                string username = request.QueryValue("username");
                if (!string.IsNullOrEmpty(username) && FindByUsername(username) != null) return Error(409, 6, "Username is already in use.");
                Account account = NewAccount(username);
                account.DeviceId = deviceId;
                m_AccountByDevice[deviceId] = id = account.Id;
                created = true;
            }
            return Ok(SessionJson(m_Accounts[id], created, body["vars"] as JObject));
        }

        HttpResponseData AuthenticateCustom(HttpRequestData request)
        {
            if (!ServerKeyOk(request)) return Error(401, 16, "Server key invalid");
            JObject body = Body(request);
            string customId = (string)body["id"];
            if (string.IsNullOrEmpty(customId) || customId.Length < 6 || customId.Length > 128) return Error(400, 3, "Custom ID invalid, must be 6-128 bytes.");
            return SignIn(request, body, m_Accounts.Values.FirstOrDefault(a => a.CustomId == customId), a => a.CustomId = customId);
        }

        /// <summary>A session on the account found by its id, else (unless create=false) on a new account given that id.</summary>
        HttpResponseData SignIn(HttpRequestData request, JObject body, Account account, Action<Account> giveId)
        {
            bool created = account == null;
            if (created)
            {
                if (request.QueryValue("create") == "false") return Error(404, 5, "User account not found.");
                account = NewAccount(request.QueryValue("username"));
                giveId(account);
            }
            return Ok(SessionJson(account, created, body["vars"] as JObject));
        }

        /// <summary>The Facebook user id of a Facebook stand-in access token (null for any other token).</summary>
        static string FacebookIdOf(JObject body) { return Facebook.Unity.FBStandIn.UserIdOfToken((string)body["token"]); }

        HttpResponseData AuthenticateFacebook(HttpRequestData request)
        {
            if (!ServerKeyOk(request)) return Error(401, 16, "Server key invalid");
            JObject body = Body(request);
            string facebookId = FacebookIdOf(body);
            if (facebookId == null) return Error(401, 16, "Could not authenticate Facebook profile.");
            return SignIn(request, body, m_Accounts.Values.FirstOrDefault(a => a.FacebookId == facebookId), a => a.FacebookId = facebookId);
        }

        HttpResponseData LinkFacebook(Account me, JObject body)
        {
            string facebookId = FacebookIdOf(body);
            if (facebookId == null) return Error(401, 16, "Could not authenticate Facebook profile.");
            if (m_Accounts.Values.Any(a => a.FacebookId == facebookId && a != me)) return Error(409, 6, "Facebook ID is already in use.");
            me.FacebookId = facebookId;
            return Ok(new JObject());
        }

        HttpResponseData UnlinkFacebook(Account me, JObject body)
        {
            if (FacebookIdOf(body) == me.FacebookId) me.FacebookId = null;
            return Ok(new JObject());
        }

        /// <summary>Links a device to the account: the device signs in to it from now on (leaving the account it signed
        /// in to before).</summary>
        HttpResponseData LinkDevice(Account me, JObject body)
        {
            string deviceId = (string)body["id"];
            if (string.IsNullOrEmpty(deviceId) || deviceId.Length < 10 || deviceId.Length > 128) return Error(400, 3, "Device ID invalid, must be 10-128 bytes.");
            string before;
            if (m_AccountByDevice.TryGetValue(deviceId, out before) && m_Accounts[before].DeviceId == deviceId) m_Accounts[before].DeviceId = null;
            m_AccountByDevice[deviceId] = me.Id;
            if (me.DeviceId == null) me.DeviceId = deviceId;
            return Ok(new JObject());
        }

        HttpResponseData Refresh(HttpRequestData request)
        {
            if (!ServerKeyOk(request)) return Error(401, 16, "Server key invalid");
            JObject body = Body(request);
            JObject claims = VerifyToken((string)body["token"], "refresh");
            Account account;
            if (claims == null || !m_Accounts.TryGetValue((string)claims["uid"], out account)) return Error(401, 16, "Refresh token invalid or expired.");
            return Ok(SessionJson(account, false, body["vars"] as JObject ?? claims["vrs"] as JObject));
        }

        bool ServerKeyOk(HttpRequestData request)
        {
            string auth = request.Header("Authorization");
            if (auth == null || !auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return false;
            string decoded;
            try { decoded = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6).Trim())); }
            catch (FormatException) { return false; }
            int colon = decoded.IndexOf(':');
            return (colon < 0 ? decoded : decoded.Substring(0, colon)) == m_ServerKey;
        }

        Account Authorized(HttpRequestData request)
        {
            string auth = request.Header("Authorization");
            if (auth == null || !auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
            JObject claims = VerifyToken(auth.Substring(7).Trim(), "auth");
            Account account;
            return claims != null && m_Accounts.TryGetValue((string)claims["uid"] ?? "", out account) ? account : null;
        }

        JObject SessionJson(Account account, bool created, JObject vars)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            long authLife = (long?)m_Config["token_expiry_sec"] ?? 7200;
            long refreshLife = (long?)m_Config["refresh_token_expiry_sec"] ?? 604800;
            var claims = new JObject { { "tid", Guid.NewGuid().ToString() }, { "uid", account.Id }, { "usn", account.Username }, { "iat", now } };
            if (vars != null && vars.Count > 0) claims["vrs"] = vars;
            var auth = (JObject)claims.DeepClone();
            auth["exp"] = now + authLife;
            auth["typ"] = "auth";
            var refresh = (JObject)claims.DeepClone();
            refresh["exp"] = now + refreshLife;
            refresh["typ"] = "refresh";
            return new JObject { { "created", created }, { "token", Sign(auth) }, { "refresh_token", Sign(refresh) } };
        }

        string Sign(JObject claims)
        {
            string head = B64(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
            string body = B64(Encoding.UTF8.GetBytes(claims.ToString(Formatting.None)));
            using (var hmac = new HMACSHA256(m_TokenKey))
                return head + "." + body + "." + B64(hmac.ComputeHash(Encoding.ASCII.GetBytes(head + "." + body)));
        }

        JObject VerifyToken(string token, string type)
        {
            if (string.IsNullOrEmpty(token)) return null;
            string[] parts = token.Split('.');
            if (parts.Length != 3) return null;
            using (var hmac = new HMACSHA256(m_TokenKey))
                if (B64(hmac.ComputeHash(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]))) != parts[2]) return null;
            JObject claims = (JObject)StandInData.Parse(Encoding.UTF8.GetString(UnB64(parts[1])));
            if ((string)claims["typ"] != type) return null;
            if ((long)claims["exp"] < DateTimeOffset.UtcNow.ToUnixTimeSeconds()) return null;
            return claims;
        }

        static string B64(byte[] bytes) { return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_'); }

        static byte[] UnB64(string s)
        {
            s = s.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s + new string('=', (4 - s.Length % 4) % 4));
        }
        #endregion

        #region Accounts and users
        Account NewAccount(string username)
        {
            var account = new Account { Id = Guid.NewGuid().ToString() };
            account.Username = string.IsNullOrEmpty(username) ? NewTag() : username;
            account.Metadata["tag"] = account.Username;
            m_Accounts[account.Id] = account;
            return account;
        }

        /// <summary>A player's tag (also the username of accounts created without one): letters and digits, unique.</summary>
        string NewTag()
        {
            const string alphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            int length = (int?)m_Config["tag_length"] ?? 8;
            while (true)
            {
                var sb = new StringBuilder();
                for (int i = 0; i < length; i++) sb.Append(alphabet[m_Random.Next(alphabet.Length)]);
                if (FindByUsername(sb.ToString()) == null) return sb.ToString();
            }
        }

        Account FindByUsername(string username)
        {
            return m_Accounts.Values.FirstOrDefault(a => string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>An account named by id, else by username (the game passes tags where ids are expected in places).</summary>
        Account Find(string idOrUsername)
        {
            Account account;
            if (idOrUsername != null && m_Accounts.TryGetValue(idOrUsername, out account)) return account;
            return idOrUsername == null ? null : FindByUsername(idOrUsername);
        }

        JObject UserJson(Account a)
        {
            return new JObject
            {
                { "id", a.Id }, { "username", a.Username }, { "display_name", a.DisplayName }, { "avatar_url", a.AvatarUrl },
                { "lang_tag", "en" }, { "metadata", a.Metadata.ToString(Formatting.None) }, { "online", false },
                { "edge_count", Edges(a.Id).Count(e => e.Value.State == 0) },
                { "create_time", Time(a.Created) }, { "update_time", Time(a.Updated) },
            };
        }

        JObject AccountJson(Account a)
        {
            var json = new JObject { { "user", UserJson(a) }, { "wallet", "{}" } };
            var devices = new JArray();
            if (a.DeviceId != null) devices.Add(new JObject { { "id", a.DeviceId } });
            json["devices"] = devices;
            if (a.CustomId != null) json["custom_id"] = a.CustomId;
            return json;
        }

        HttpResponseData UpdateAccount(Account me, JObject body)
        {
            string username = (string)body["username"];
            if (!string.IsNullOrEmpty(username) && username != me.Username)
            {
                if (FindByUsername(username) != null) return Error(409, 6, "Username is already in use.");
                me.Username = username;
            }
            if (body["display_name"] != null) me.DisplayName = (string)body["display_name"];
            if (body["avatar_url"] != null) me.AvatarUrl = (string)body["avatar_url"];
            me.Updated = DateTime.UtcNow;
            return Ok(new JObject());
        }

        HttpResponseData GetUsers(HttpRequestData request)
        {
            var found = new List<Account>();
            foreach (string id in request.QueryValues("ids")) { Account a; if (m_Accounts.TryGetValue(id, out a)) found.Add(a); }
            foreach (string name in request.QueryValues("usernames")) { Account a = FindByUsername(name); if (a != null) found.Add(a); }
            return Ok(new JObject { { "users", new JArray(found.Distinct().Select(UserJson)) } });
        }
        #endregion
    }
}
