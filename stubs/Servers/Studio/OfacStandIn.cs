// Stand-in for the risk service that OFACWellezoAdapter asks (secureapi.payments.example/risk): GET
// /riskservice/riskservice?client=&msg=&sig=, where msg is the URL-safe Base64 of {"ip_address": ...} and sig
// the URL-safe Base64 HMAC-SHA1 of msg under the client's secret (clients and secrets in Data/ofac.json). The
// IP is checked against the sanctioned ranges (CIDR) in ofac.json: "reject" inside one, "screen" outside.
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    public sealed class OfacStandIn : IStudioService
    {
        readonly JObject m_Data = StandInData.Json("ofac.json");

        /// <summary>The clients and sanctioned ranges of ofac.json, as this run holds them.</summary>
        public JObject Data { get { return m_Data; } }
        public string Prefix { get { return "/ofac"; } }
        public string BaseSuffix { get { return ""; } }

        public HttpResponseData Handle(HttpRequestData request, string path)
        {
            if (path != "/riskservice/riskservice" || request.Method != "GET") return StudioRest.Error(404, 404, "NOT_FOUND");
            string client = request.QueryValue("client"), msg = request.QueryValue("msg"), sig = request.QueryValue("sig");
            var clients = m_Data["clients"] as JObject ?? new JObject();
            string secret = client == null ? null : (string)clients[client];
            if (secret == null) return Answer(false, null, null, "UNKNOWN_CLIENT");
            if (string.IsNullOrEmpty(msg) || sig != Sign(msg, secret)) return Answer(false, null, null, "INVALID_SIGNATURE");
            JObject message;
            try { message = (JObject)StandInData.Parse(Encoding.UTF8.GetString(FromUrlBase64(msg))); }
            catch (Exception) { return Answer(false, null, null, "INVALID_MESSAGE"); }
            IPAddress ip;
            if (!IPAddress.TryParse((string)message["ip_address"] ?? "", out ip)) return Answer(false, null, null, "INVALID_IP");
            string range = (m_Data["rejected_ranges"] as JArray ?? new JArray()).Select(r => (string)r).FirstOrDefault(r => InRange(ip, r));
            return range != null ? Answer(true, "reject", "IP_IN_SANCTIONED_RANGE " + range, null) : Answer(true, "screen", "IP_NOT_SANCTIONED", null);
        }

        static HttpResponseData Answer(bool success, string action, string reason, string error)
        {
            var json = new JObject { { "success", success } };
            if (success)
            {
                json["action"] = action;
                json["reason"] = reason;
                json["prob_cb"] = action == "reject" ? "1.00" : "0.00";
            }
            else json["error"] = error;
            return StudioRest.Ok(json);
        }

        public static string Sign(string message, string secret)
        {
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(secret)))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(message))).Replace("+", "-").Replace("/", "_").Replace("=", string.Empty);
        }

        static byte[] FromUrlBase64(string s)
        {
            s = s.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s + new string('=', (4 - s.Length % 4) % 4));
        }

        static bool InRange(IPAddress ip, string cidr)
        {
            string[] parts = cidr.Split('/');
            IPAddress network;
            if (!IPAddress.TryParse(parts[0], out network) || network.AddressFamily != ip.AddressFamily) return false;
            byte[] a = ip.GetAddressBytes(), b = network.GetAddressBytes();
            int bits = parts.Length > 1 ? int.Parse(parts[1]) : a.Length * 8;
            for (int i = 0; i < a.Length && bits > 0; i++, bits -= 8)
            {
                int mask = bits >= 8 ? 0xFF : (0xFF << (8 - bits)) & 0xFF;
                if ((a[i] & mask) != (b[i] & mask)) return false;
            }
            return true;
        }
    }
}
