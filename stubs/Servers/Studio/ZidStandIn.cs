// Stand-in for the cross-game id lookup that ZIDService asks (api.zid-lookup.example/zids/map): POST /zids/map
// with {"fromNetwork": n, "uids": [ids]} answers, for each id of a known network (Data/zid.json), a map from
// each game code to the player's ZID: { "<uid>": { "<game code>": "<zid>" } }. A player keeps the ZID first given
// for the run.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    public sealed class ZidStandIn : IStudioService
    {
        readonly JObject m_Data = StandInData.Json("zid.json");
        readonly Dictionary<string, string> m_Zids = new Dictionary<string, string>();
        long m_Next = 100000000;

        public string Prefix { get { return "/zid"; } }
        public string BaseSuffix { get { return ""; } }

        public HttpResponseData Handle(HttpRequestData request, string path)
        {
            if (path != "/zids/map" || request.Method != "POST") return StudioRest.Error(404, 404, "NOT_FOUND");
            JObject body = StudioRest.Body(request);
            if (body == null || body["fromNetwork"] == null || !(body["uids"] is JArray)) return StudioRest.Error(400, 400, "INVALID_REQUEST");
            string network = body["fromNetwork"].ToString();
            var networks = m_Data["networks"] as JArray ?? new JArray();
            var answer = new JObject();
            if (!networks.Any(n => n.ToString() == network)) return StudioRest.Ok(answer);
            foreach (string uid in ((JArray)body["uids"]).Select(u => (string)u).Where(u => !string.IsNullOrEmpty(u)))
            {
                string key = network + "\n" + uid;
                string zid;
                if (!m_Zids.TryGetValue(key, out zid)) m_Zids[key] = zid = (m_Next++).ToString();
                var games = new JObject();
                foreach (JToken game in m_Data["games"] as JArray ?? new JArray()) games[game.ToString()] = zid;
                answer[uid] = games;
            }
            return StudioRest.Ok(answer);
        }
    }
}
