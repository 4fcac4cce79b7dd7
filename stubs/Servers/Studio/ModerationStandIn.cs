// Stand-in for the studio's moderation service (moderation.example) behind InstogramAdapter: POST, JSON with the
// usual appId/appVersion/platform/userId fields,
//   /v1/report        {reportedUserId, reason: {id, category, detail}, language} -> { status }
//                                               (one report per reporter and reported player)
//   /v1/user-state    {}                        -> { status, state: OK|REPORTED|BANNED, incidentTag, reason, expireTimestamp (epoch seconds) }
//   /v1/user-informed {incidentTag}             -> { status }            (the player has seen the warning or ban)
// A player is REPORTED (warned), then BANNED for a while, once enough different players reported them (thresholds
// and ban length in Data/moderation.json). Each answer's "header" is the usual check value under the studio's shared
// secret (the game's Context "ctx/common"/"shared_s", the same as the CRM's, so read from crm.json), as the
// response classes' CreateValidationString rebuild it: of "responseTimestamp" for report and user-informed, of
// "responseTimestamp-state" for user-state.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class ModerationStandIn : IStudioService
    {
        class Record
        {
            public readonly HashSet<string> Reporters = new HashSet<string>();
            public readonly List<string> Reasons = new List<string>();
            public string State = "OK", IncidentTag;
            public long BanEnd;
            public bool Informed;
        }

        readonly JObject m_Data = StandInData.Json("moderation.json");
        [JsonProperty] readonly Dictionary<string, Record> m_Records = new Dictionary<string, Record>();
        readonly Random m_Random = new Random();

        public string Prefix { get { return "/moderation"; } }
        public string BaseSuffix { get { return ""; } }
        readonly string m_SharedSecret = (string)StandInData.Json("crm.json")["shared_secret"] ?? "";

        public string SharedSecret { get { return m_SharedSecret; } }

        Record RecordOf(string userId)
        {
            Record r;
            if (!m_Records.TryGetValue(userId, out r)) m_Records[userId] = r = new Record();
            if (r.State == "BANNED" && r.BanEnd > 0 && StudioRest.NowMs() > r.BanEnd) { r.State = "OK"; r.Reporters.Clear(); r.IncidentTag = null; }
            return r;
        }

        public HttpResponseData Handle(HttpRequestData request, string path)
        {
            if (request.Method != "POST") return StudioRest.Error(405, 405, "METHOD_NOT_ALLOWED");
            JObject body = StudioRest.Body(request);
            string userId = body == null ? null : (string)body["userId"];
            if (string.IsNullOrEmpty(userId)) return StudioRest.Error(400, 1000, "INVALID_REQUEST", "missing userId");
            long ts = StudioRest.NowMs();
            switch (path)
            {
                case "/v1/report":
                    {
                        string reported = (string)body["reportedUserId"];
                        if (string.IsNullOrEmpty(reported) || reported == userId) return StudioRest.Error(400, 1000, "INVALID_REQUEST", "reportedUserId");
                        Record r = RecordOf(reported);
                        if (!r.Reporters.Add(userId)) return StudioRest.Error(409, 1101, "ALREADY_REPORTED");
                        JToken reason = body["reason"];
                        r.Reasons.Add(reason is JObject ? (string)reason["id"] ?? "" : reason == null ? "" : reason.ToString());
                        int warnAt = (int?)m_Data["warn_after_reports"] ?? 2, banAt = (int?)m_Data["ban_after_reports"] ?? 3;
                        string state = r.Reporters.Count >= banAt ? "BANNED" : r.Reporters.Count >= warnAt ? "REPORTED" : r.State;
                        if (state != r.State)
                        {
                            r.State = state;
                            r.Informed = false;
                            r.IncidentTag = Tag();
                            r.BanEnd = state == "BANNED" ? ts + ((long?)m_Data["ban_seconds"] ?? 86400) * 1000 : 0;
                        }
                        return Plain(ts);
                    }
                case "/v1/user-state":
                    {
                        Record r = RecordOf(userId);
                        return StudioRest.Ok(new JObject
                        {
                            { "responseTimestamp", ts }, { "status", "ok" }, { "state", r.State }, { "incidentTag", r.IncidentTag },
                            { "reason", r.State == "OK" || r.Reasons.Count == 0 ? null : r.Reasons[r.Reasons.Count - 1] },
                            { "expireTimestamp", r.BanEnd > 0 ? (long?)(r.BanEnd / 1000) : null }, { "informed", r.Informed },
                            { "header", StudioRest.HeaderHash(SharedSecret, ts, r.State) },
                        });
                    }
                case "/v1/user-informed":
                    {
                        Record r = RecordOf(userId);
                        string tag = (string)body["incidentTag"];
                        if (r.IncidentTag == null || (tag != null && tag != r.IncidentTag)) return StudioRest.Error(404, 1102, "NO_SUCH_INCIDENT");
                        r.Informed = true;
                        return Plain(ts);
                    }
                default: return StudioRest.Error(404, 404, "NOT_FOUND");
            }
        }

        HttpResponseData Plain(long ts)
        {
            return StudioRest.Ok(new JObject { { "responseTimestamp", ts }, { "status", "ok" }, { "header", StudioRest.HeaderHash(SharedSecret, ts) } });
        }

        string Tag()
        {
            const string letters = "abcdefghijklmnopqrstuvwxyz";
            var chars = new char[8];
            for (int i = 0; i < chars.Length; i++) chars[i] = letters[m_Random.Next(letters.Length)];
            return new string(chars);
        }
    }
}
