// Stand-in for the studio's REST services, all on one HTTP server on 127.0.0.1, each under its own path prefix
// (the base URL that the game's setting for that service names): /crm (CRM codes, gifts, user attributes and
// segments), /gdpr/v2 (data policy), /ofac (IP check), /zid (cross-game id lookup), /ab (A/B tests), /iap
// (receipt verification), /moderation (reports and bans), /eos (assignments and offers), /cdn (asset map and
// bundles), /graph (Facebook's profile pictures). Each service works from what it is sent and from its data file in Data/; state lives in memory;
// the CRM's, GDPR's and moderation's is also kept in files (StandInState), for the client's next start.
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    /// <summary>One service of the studio's stand-in: answers the requests under its prefix.</summary>
    public interface IStudioService
    {
        /// <summary>The path prefix the service answers under, e.g. "/crm".</summary>
        string Prefix { get; }
        /// <summary>The base URL that the game's code appends its endpoint paths to, relative to the prefix (e.g. "/v2" for GDPR).</summary>
        string BaseSuffix { get; }
        HttpResponseData Handle(HttpRequestData request, string path);
    }

    public sealed class StudioStandInServer : IDisposable
    {
        readonly MiniHttpServer m_Http;
        readonly object m_Lock = new object();
        readonly List<IStudioService> m_Services = new List<IStudioService>();

        public readonly CrmStandIn Crm = new CrmStandIn();
        public readonly GdprStandIn Gdpr = new GdprStandIn();
        public readonly OfacStandIn Ofac = new OfacStandIn();
        public readonly ZidStandIn Zid = new ZidStandIn();
        public readonly AbTestStandIn AbTests = new AbTestStandIn();
        public readonly ReceiptVerifierStandIn Verifier = new ReceiptVerifierStandIn();
        public readonly ModerationStandIn Moderation = new ModerationStandIn();
        public readonly EosStandIn Eos = new EosStandIn();
        public readonly CdnStandIn Cdn = new CdnStandIn();
        public readonly FacebookGraphStandIn FacebookGraph = new FacebookGraphStandIn();

        public MiniHttpServer Http { get { return m_Http; } }
        public string BaseUrl { get { return m_Http.BaseUrl; } }

        public StudioStandInServer(int port = 0)
        {
            m_Services.AddRange(new IStudioService[] { Crm, Gdpr, Ofac, Zid, AbTests, Verifier, Moderation, Eos, Cdn, FacebookGraph });
            foreach (IStudioService service in m_Services) if (Kept(service)) StandInState.Load(service, StateName(service));
            m_Http = new MiniHttpServer(Handle, port);
        }

        public StudioStandInServer Start() { m_Http.Start(); return this; }
        public void Dispose() { m_Http.Dispose(); }

        /// <summary>The base URL of one service, as its setting should name it (e.g. UrlOf(Gdpr) ends in "/gdpr/v2").</summary>
        public string UrlOf(IStudioService service) { return BaseUrl + service.Prefix + service.BaseSuffix; }

        /// <summary>A service whose state lasts across the client's restarts (StandInState).</summary>
        static bool Kept(IStudioService service) { return Attribute.IsDefined(service.GetType(), typeof(JsonObjectAttribute)); }
        static string StateName(IStudioService service) { return "studio" + service.Prefix.Replace('/', '-'); }

        HttpResponseData Handle(HttpRequestData request)
        {
            foreach (IStudioService service in m_Services)
            {
                if (request.Path == service.Prefix || request.Path.StartsWith(service.Prefix + "/", StringComparison.Ordinal))
                    lock (m_Lock)
                    {
                        HttpResponseData response = service.Handle(request, request.Path.Substring(service.Prefix.Length));
                        if (Kept(service)) StandInState.Save(service, StateName(service));
                        return response;
                    }
            }
            return StudioRest.Error(404, 404, "NOT_FOUND", "no service at " + request.Path);
        }
    }

    /// <summary>What the studio's REST services share: JSON bodies, the error shape that GGRESTUtils.ParseErrorResponse
    /// reads, and the "header" check value (Base64 of the UTF-8 of the MD5 hex of the dash-joined values and the
    /// shared secret) that the game's adapters compute.</summary>
    public static class StudioRest
    {
        public static JObject Body(HttpRequestData request)
        {
            string text = request.BodyText;
            if (string.IsNullOrWhiteSpace(text)) return null;
            try { return StandInData.Parse(text) as JObject; }
            catch (JsonReaderException) { return null; }
        }

        public static HttpResponseData Ok(JToken json) { return HttpResponseData.Text(200, json.ToString(Formatting.None)); }

        public static HttpResponseData Error(int httpStatus, int errorCode, string errorMessage, string additionalPayload = null)
        {
            var json = new JObject
            {
                { "responseTimestamp", NowMs() }, { "header", null }, { "status", "error" },
                { "errorCode", errorCode }, { "errorMessage", errorMessage },
            };
            if (additionalPayload != null) json["additionalPayload"] = additionalPayload;
            return HttpResponseData.Text(httpStatus, json.ToString(Formatting.None));
        }

        public static long NowMs() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

        /// <summary>Base64(UTF-8(MD5 hex)) of "v1-v2-...-secret": the check value of a response or a request header.</summary>
        public static string HeaderHash(string secret, params object[] values)
        {
            var sb = new StringBuilder();
            foreach (object v in values) sb.Append(v).Append('-');
            sb.Append(secret);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(Md5Hex(sb.ToString())));
        }

        public static string Md5Hex(string text)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text))) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>The fields that every GGRESTBaseRequest carries and Validate requires.</summary>
        public static string MissingBaseField(JObject body)
        {
            if (body == null) return "body";
            foreach (string field in new[] { "appId", "appVersion", "userId", "platform", "sdkVersion" })
                if (string.IsNullOrEmpty((string)body[field])) return field;
            return null;
        }

        /// <summary>A version string compared as numbers ("1.23.3" &gt; "1.9").</summary>
        public static int CompareVersions(string a, string b)
        {
            string[] x = (a ?? "").Split('.'), y = (b ?? "").Split('.');
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int p, q;
                int.TryParse(i < x.Length ? x[i] : "0", out p);
                int.TryParse(i < y.Length ? y[i] : "0", out q);
                if (p != q) return p.CompareTo(q);
            }
            return 0;
        }
    }
}
