// Stand-in for the studio's CRM service (crm.backend.example), as BrataRenCRMServiceAPIAdapter calls it: POST
// /v1/redeem/code (a promo code from Data/crm.json: product and amount, platforms, expiry, uses per player and
// in all), /v1/redeem/gift (the gifts waiting for the player, each handed out once), /v1/user-attributes and
// /v1/user-segmentation/segments (attributes and segments matched against what the request carries). Every
// answer carries the "header" check value computed from its fields and the shared secret in crm.json, exactly as
// the adapter's validateCRMAPIResponse recomputes it.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class CrmStandIn : IStudioService
    {
        readonly JObject m_Data = StandInData.Json("crm.json");
        [JsonProperty] readonly Dictionary<string, int> m_CodeUses = new Dictionary<string, int>();
        [JsonProperty] readonly HashSet<string> m_UserCodeUses = new HashSet<string>();
        [JsonProperty] readonly HashSet<string> m_GiftsHandedOut = new HashSet<string>();
        [JsonProperty] readonly Dictionary<string, long> m_FirstSeen = new Dictionary<string, long>();

        public string Prefix { get { return "/crm"; } }
        public string BaseSuffix { get { return ""; } }
        /// <summary>The secret that the game's Context ("ctx/common", "shared_s") must hold.</summary>
        public string SharedSecret { get { return (string)m_Data["shared_secret"] ?? ""; } }

        public HttpResponseData Handle(HttpRequestData request, string path)
        {
            if (request.Method != "POST") return StudioRest.Error(405, 405, "METHOD_NOT_ALLOWED");
            JObject body = StudioRest.Body(request);
            string missing = StudioRest.MissingBaseField(body);
            if (missing != null) return StudioRest.Error(400, 1000, "INVALID_REQUEST", "missing " + missing);
            string userId = (string)body["userId"];
            if (!m_FirstSeen.ContainsKey(userId)) m_FirstSeen[userId] = StudioRest.NowMs();
            switch (path)
            {
                case "/v1/redeem/code": return RedeemCode(body);
                case "/v1/redeem/gift": return RedeemGift(body);
                case "/v1/user-attributes": return UserAttributes(body);
                case "/v1/user-segmentation/segments": return Segments(body);
                default: return StudioRest.Error(404, 404, "NOT_FOUND");
            }
        }

        HttpResponseData RedeemCode(JObject body)
        {
            string code = ((string)body["value"] ?? "").Trim();
            if (code.Length == 0) return StudioRest.Error(400, 1000, "INVALID_REQUEST", "missing value");
            var codes = m_Data["codes"] as JObject ?? new JObject();
            JProperty entry = codes.Properties().FirstOrDefault(p => string.Equals(p.Name, code, StringComparison.OrdinalIgnoreCase));
            if (entry == null) return StudioRest.Error(404, 1001, "CODE_NOT_FOUND");
            var rule = (JObject)entry.Value;
            string userId = (string)body["userId"], platform = (string)body["platform"];
            DateTime expires;
            if (rule["expires"] != null && DateTime.TryParse((string)rule["expires"], null, System.Globalization.DateTimeStyles.AdjustToUniversal, out expires) && DateTime.UtcNow > expires)
                return StudioRest.Error(410, 1002, "CODE_EXPIRED");
            var platforms = rule["platforms"] as JArray;
            if (platforms != null && !platforms.Any(p => string.Equals((string)p, platform, StringComparison.OrdinalIgnoreCase)))
                return StudioRest.Error(403, 1005, "CODE_NOT_FOR_PLATFORM");
            string userKey = entry.Name + "\n" + userId;
            if (m_UserCodeUses.Contains(userKey)) return StudioRest.Error(409, 1003, "CODE_ALREADY_REDEEMED");
            int uses;
            m_CodeUses.TryGetValue(entry.Name, out uses);
            int max = (int?)rule["max_redemptions"] ?? int.MaxValue;
            if (uses >= max) return StudioRest.Error(409, 1004, "CODE_EXHAUSTED");
            m_CodeUses[entry.Name] = uses + 1;
            m_UserCodeUses.Add(userKey);

            long ts = StudioRest.NowMs();
            int amount = (int)rule["amount"];
            string product = (string)rule["product"], appId = (string)body["appId"];
            var json = new JObject
            {
                { "responseTimestamp", ts }, { "status", "ok" },
                { "code", new JObject { { "value", entry.Name }, { "amount", amount }, { "product", product }, { "appId", appId }, { "platform", platform } } },
                { "header", StudioRest.HeaderHash(SharedSecret, ts, amount, appId, platform, product, entry.Name) },
            };
            return StudioRest.Ok(json);
        }

        HttpResponseData RedeemGift(JObject body)
        {
            string userId = (string)body["userId"];
            var gifts = new JArray();
            foreach (JObject gift in (m_Data["gifts"] as JArray ?? new JArray()).OfType<JObject>())
            {
                string to = (string)gift["user_id"] ?? "*";
                if (to != "*" && to != userId) continue;
                string id = (string)gift["id"];
                string key = id + "\n" + userId;
                if (m_GiftsHandedOut.Contains(key)) continue;
                m_GiftsHandedOut.Add(key);
                gifts.Add(new JObject { { "id", id }, { "amount", (int)gift["amount"] }, { "product", (string)gift["product"] }, { "status", "WAITING" } });
            }
            long ts = StudioRest.NowMs();
            return StudioRest.Ok(new JObject
            {
                { "responseTimestamp", ts }, { "status", "ok" }, { "gifts", gifts },
                { "header", StudioRest.HeaderHash(SharedSecret, ts, gifts.Count) },
            });
        }

        /// <summary>Attributes: those in crm.json for every player ("*") and for this one, the ones asked for in the
        /// request's payload that the server knows, and what the server itself knows of the player.</summary>
        HttpResponseData UserAttributes(JObject body)
        {
            string userId = (string)body["userId"];
            var attributes = m_Data["user_attributes"] as JObject ?? new JObject();
            var data = new JObject();
            foreach (string who in new[] { "*", userId })
            {
                var some = attributes[who] as JObject;
                if (some != null) foreach (JProperty p in some.Properties()) data[p.Name] = p.Value.DeepClone();
            }
            data["first_seen"] = m_FirstSeen[userId];
            data["redeemed_codes"] = m_UserCodeUses.Count(k => k.EndsWith("\n" + userId, StringComparison.Ordinal));
            data["platform"] = (string)body["platform"];
            var asked = body["payload"] as JObject;
            if (asked != null && asked["attributes"] is JArray)
            {
                var wanted = new HashSet<string>(((JArray)asked["attributes"]).Select(a => (string)a));
                foreach (JProperty p in data.Properties().ToList()) if (!wanted.Contains(p.Name)) p.Remove();
            }
            long ts = StudioRest.NowMs();
            return StudioRest.Ok(new JObject
            {
                { "responseTimestamp", ts }, { "status", "ok" }, { "data", data },
                { "header", StudioRest.HeaderHash(SharedSecret, ts, data.Count) },
            });
        }

        /// <summary>The segments of crm.json whose rules the request meets (platforms, app versions, user ids).
        /// Answer: { "segments": [names], "header": hash of "responseTimestamp-count-secret" }.</summary>
        HttpResponseData Segments(JObject body)
        {
            string userId = (string)body["userId"], platform = (string)body["platform"], version = (string)body["appVersion"];
            var names = new JArray();
            foreach (JObject segment in (m_Data["segments"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var platforms = segment["platforms"] as JArray;
                var users = segment["user_ids"] as JArray;
                if (platforms != null && !platforms.Any(p => string.Equals((string)p, platform, StringComparison.OrdinalIgnoreCase))) continue;
                if (users != null && !users.Any(u => (string)u == userId)) continue;
                if (segment["min_app_version"] != null && StudioRest.CompareVersions(version, (string)segment["min_app_version"]) < 0) continue;
                if (segment["max_app_version"] != null && StudioRest.CompareVersions(version, (string)segment["max_app_version"]) > 0) continue;
                names.Add((string)segment["name"]);
            }
            long ts = StudioRest.NowMs();
            return StudioRest.Ok(new JObject
            {
                { "responseTimestamp", ts }, { "status", "ok" }, { "segments", names },
                { "header", StudioRest.HeaderHash(SharedSecret, ts, names.Count) },
            });
        }
    }
}
