// Stand-in for the studio's experiment and offer service (Wellezo EOS) that GGEventApi and the CRM offer service ask
// through WellezoEOSAdapter: POST /v1/lines/{line}/spaces/{space}/assignments with
//   { userId: the player's ZID, environment, attributes: {name: value}, assignments: [ { experiment } ] }
// answers
//   { environment, data: [ { experiment, variant, variables: { data: "<text or JSON text>" } } or
//                          { experiment, error: { code, message } } ] }
// Experiments come from Data/eos.json. An experiment either picks a variant by weight from a hash of the player's
// ZID (the live event key, an offer), or, with "by_attribute", looks up the variant named by one of the request's
// attributes (the event data for request.custom.eventkey). "platforms" limits an experiment to some values of
// the attribute request.custom.platform (else PLATFORM_NOT_FOUND, which the game reads as "no event");
// "require" lists attribute values that must match (else the player gets the "holdout" variant). "{cdn}" in the data
// stands for the address of the asset CDN beside this service (an event's teaser image).
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    public sealed class EosStandIn : IStudioService
    {
        readonly JObject m_Data = StandInData.Json("eos.json");

        public string Prefix { get { return "/eos"; } }
        public string BaseSuffix { get { return ""; } }

        public HttpResponseData Handle(HttpRequestData request, string path)
        {
            string[] parts = path.Split('/');
            if (request.Method != "POST" || parts.Length != 7 || parts[1] != "v1" || parts[2] != "lines" || parts[4] != "spaces" || parts[6] != "assignments")
                return StudioRest.Error(404, 404, "NOT_FOUND");
            JObject body = StudioRest.Body(request);
            if (body == null || string.IsNullOrEmpty((string)body["userId"]) || !(body["assignments"] is JArray))
                return StudioRest.Error(400, 400, "INVALID_REQUEST", "userId and assignments are required");
            string zid = (string)body["userId"];
            var attributes = body["attributes"] as JObject ?? new JObject();
            var experiments = m_Data["experiments"] as JObject ?? new JObject();
            string cdn = "http://" + request.Header("Host") + "/cdn";
            var data = new JArray();
            foreach (JObject wanted in ((JArray)body["assignments"]).OfType<JObject>())
            {
                string name = (string)wanted["experiment"];
                var experiment = name == null ? null : experiments[name] as JObject;
                data.Add(experiment == null ? Failure(name, "EXPERIMENT_NOT_FOUND") : Assign(name, experiment, zid, attributes, cdn));
            }
            return StudioRest.Ok(new JObject { { "environment", (string)body["environment"] ?? (string)m_Data["environment"] ?? "standin" }, { "data", data } });
        }

        static JObject Failure(string experiment, string code)
        {
            return new JObject { { "experiment", experiment }, { "error", new JObject { { "code", code }, { "message", code } } } };
        }

        static JObject Assign(string name, JObject experiment, string zid, JObject attributes, string cdn)
        {
            var platforms = experiment["platforms"] as JArray;
            if (platforms != null && !platforms.Any(p => string.Equals((string)p, (string)attributes["request.custom.platform"], StringComparison.OrdinalIgnoreCase)))
                return Failure(name, "PLATFORM_NOT_FOUND");
            var require = experiment["require"] as JObject;
            if (require != null && require.Properties().Any(p => attributes[p.Name] == null || attributes[p.Name].ToString() != p.Value.ToString()))
                return new JObject { { "experiment", name }, { "variant", "holdout" }, { "variables", new JObject() } };

            JObject variant;
            string byAttribute = (string)experiment["by_attribute"];
            if (byAttribute != null)
            {
                string value = attributes[byAttribute] == null ? null : attributes[byAttribute].ToString();
                var values = experiment["values"] as JObject ?? new JObject();
                variant = value == null ? null : values[value] as JObject;
                if (variant == null) return Failure(name, value == null ? "MISSING_ATTRIBUTE" : "VALUE_NOT_FOUND");
                if (variant["variant"] == null) { variant = (JObject)variant.DeepClone(); variant["variant"] = value; }
            }
            else
            {
                var variants = (experiment["variants"] as JArray ?? new JArray()).OfType<JObject>().ToList();
                if (variants.Count == 0) return Failure(name, "NO_VARIANTS");
                double total = variants.Sum(v => (double?)v["weight"] ?? 1), pick = Hash(zid + "/" + name) * total;
                variant = variants.Last();
                foreach (JObject v in variants) { pick -= (double?)v["weight"] ?? 1; if (pick < 0) { variant = v; break; } }
            }
            JToken payload = variant["data"];
            var variables = new JObject();
            if (payload != null) variables["data"] = (payload.Type == JTokenType.String ? (string)payload : payload.ToString(Formatting.None)).Replace("{cdn}", cdn);
            return new JObject { { "experiment", name }, { "variant", (string)variant["variant"] }, { "variables", variables } };
        }

        static double Hash(string s)
        {
            uint h = 2166136261;
            foreach (char c in s) { h ^= c; h *= 16777619; }
            return h / 4294967296.0;
        }
    }
}
