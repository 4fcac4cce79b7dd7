// Stand-in for the studio's A/B test service, as ABTestService's adapter calls it (POST, JSON, the fields of its
// BaseRequest: appId, appVersion, platform, userId):
//   /register {userType: NEW_USER|EXISTING_USER}  -> { status, testData: {testKey, variantKey, variantData, testStatus,
//                                                     startDate, endDate, testInstanceStatus: ASSIGNED, testSlug} }
//   /test/status {testKey}                        -> { status, testKey, testStatus }
//   /test/notify {testKey, testInstanceStatus, rejectReason} -> { status, testKey, testInstanceStatus }
// Tests, their variants and weights, platforms, versions and user types come from Data/abtests.json; a player is
// put in the first running test that fits and that they were not in before, in a variant picked by weight from a
// hash of their id, so the same player always gets the same variant.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    public sealed class AbTestStandIn : IStudioService
    {
        class Instance { public string TestKey, VariantKey, Status; }

        readonly JObject m_Data = StandInData.Json("abtests.json");
        readonly Dictionary<string, List<Instance>> m_ByUser = new Dictionary<string, List<Instance>>();

        public string Prefix { get { return "/ab"; } }
        public string BaseSuffix { get { return ""; } }

        public HttpResponseData Handle(HttpRequestData request, string path)
        {
            if (request.Method != "POST") return StudioRest.Error(405, 405, "METHOD_NOT_ALLOWED");
            JObject body = StudioRest.Body(request);
            if (body == null) return StudioRest.Error(400, 900, "INVALID_REQUEST");
            foreach (string field in new[] { "appId", "appVersion", "platform", "userId" })
                if (string.IsNullOrEmpty((string)body[field])) return StudioRest.Error(400, 900, "INVALID_REQUEST", "missing " + field);
            List<Instance> mine;
            string userId = (string)body["userId"];
            if (!m_ByUser.TryGetValue(userId, out mine)) m_ByUser[userId] = mine = new List<Instance>();
            switch (path)
            {
                case "/register": return Register(body, mine);
                case "/test/status": return Status(body);
                case "/test/notify": return Notify(body, mine);
                default: return StudioRest.Error(404, 404, "NOT_FOUND");
            }
        }

        IEnumerable<JObject> Tests { get { return (m_Data["tests"] as JArray ?? new JArray()).OfType<JObject>(); } }

        JObject TestOf(string key) { return Tests.FirstOrDefault(t => (string)t["testKey"] == key); }

        static bool Running(JObject test)
        {
            if ((string)test["testStatus"] != "PUBLISHED") return false;
            DateTime start, end;
            if (test["startDate"] != null && DateTime.TryParse((string)test["startDate"], out start) && DateTime.UtcNow < start.ToUniversalTime()) return false;
            if (test["endDate"] != null && DateTime.TryParse((string)test["endDate"], out end) && DateTime.UtcNow > end.ToUniversalTime()) return false;
            return true;
        }

        static bool Fits(JObject test, JObject body)
        {
            var platforms = test["platforms"] as JArray;
            if (platforms != null && !platforms.Any(p => string.Equals((string)p, (string)body["platform"], StringComparison.OrdinalIgnoreCase))) return false;
            var userTypes = test["userTypes"] as JArray;
            string userType = (string)body["userType"] ?? (string)body["type"];
            if (userTypes != null && !userTypes.Any(u => (string)u == userType)) return false;
            string version = (string)body["appVersion"];
            if (test["minAppVersion"] != null && StudioRest.CompareVersions(version, (string)test["minAppVersion"]) < 0) return false;
            if (test["maxAppVersion"] != null && StudioRest.CompareVersions(version, (string)test["maxAppVersion"]) > 0) return false;
            return true;
        }

        HttpResponseData Register(JObject body, List<Instance> mine)
        {
            Instance current = mine.FirstOrDefault(i => i.Status == "ASSIGNED" || i.Status == "ACCEPTED");
            JObject test = current != null ? TestOf(current.TestKey) : Tests.FirstOrDefault(t => Running(t) && Fits(t, body) && !mine.Any(i => i.TestKey == (string)t["testKey"]));
            if (test == null) return StudioRest.Error(404, 901, "NO_TEST_AVAILABLE");
            var variants = (test["variants"] as JArray ?? new JArray()).OfType<JObject>().ToList();
            if (variants.Count == 0) return StudioRest.Error(500, 902, "TEST_HAS_NO_VARIANTS");
            JObject variant;
            if (current != null) variant = variants.FirstOrDefault(v => (string)v["variantKey"] == current.VariantKey) ?? variants[0];
            else
            {
                double total = variants.Sum(v => (double?)v["weight"] ?? 1), pick = Hash((string)body["userId"] + "/" + (string)test["testKey"]) * total;
                variant = variants.Last();
                foreach (JObject v in variants) { pick -= (double?)v["weight"] ?? 1; if (pick < 0) { variant = v; break; } }
                current = new Instance { TestKey = (string)test["testKey"], VariantKey = (string)variant["variantKey"], Status = "ASSIGNED" };
                mine.Add(current);
            }
            var testData = new JObject
            {
                { "testKey", current.TestKey }, { "variantKey", current.VariantKey }, { "variantData", variant["variantData"]?.DeepClone() ?? new JObject() },
                { "testStatus", (string)test["testStatus"] }, { "startDate", (string)test["startDate"] }, { "endDate", (string)test["endDate"] },
                { "testInstanceStatus", current.Status }, { "testSlug", (string)test["testSlug"] },
            };
            return StudioRest.Ok(new JObject { { "status", "ok" }, { "testData", testData } });
        }

        HttpResponseData Status(JObject body)
        {
            JObject test = TestOf((string)body["testKey"]);
            if (test == null) return StudioRest.Error(404, 903, "TEST_NOT_FOUND");
            string status = (string)test["testStatus"];
            if (status == "PUBLISHED" && !Running(test)) status = "USERS_RELEASED";
            return StudioRest.Ok(new JObject { { "status", "ok" }, { "testKey", (string)test["testKey"] }, { "testStatus", status } });
        }

        HttpResponseData Notify(JObject body, List<Instance> mine)
        {
            string key = (string)body["testKey"], status = (string)body["testInstanceStatus"];
            if (status != "ACCEPTED" && status != "REJECTED") return StudioRest.Error(400, 900, "INVALID_REQUEST", "testInstanceStatus");
            Instance instance = mine.LastOrDefault(i => i.TestKey == key);
            if (instance == null)
            {
                if (status != "REJECTED" || TestOf(key) == null) return StudioRest.Error(404, 904, "NOT_IN_TEST");
                mine.Add(instance = new Instance { TestKey = key });
            }
            if (instance.Status == "REJECTED" && status == "ACCEPTED") return StudioRest.Error(409, 905, "ALREADY_REJECTED");
            instance.Status = status;
            return StudioRest.Ok(new JObject { { "status", "ok" }, { "testKey", key }, { "testInstanceStatus", status } });
        }

        /// <summary>A number in [0, 1) from a string, the same on every run.</summary>
        static double Hash(string s)
        {
            uint h = 2166136261;
            foreach (char c in s) { h ^= c; h *= 16777619; }
            return h / 4294967296.0;
        }
    }
}
