// Stand-in for the studio's in-app purchase receipt verifier (iap.verifier.example, VerifierConsts): POST
// /android, /ios or /amazon with the receipt fields that GGIAPStoreHelper collects (appId, bundleId, appVersion,
// userId, productId, receipt = the store's purchase token, signature, and an optional payload). It checks them
// against Data/verifier.json: the app's bundle id per store, the known product ids, the prefix of the purchase
// tokens that the store (here the billing stand-in) issues, and that one purchase token is never claimed by two
// players. Answer: { status: "ok", verified: true, ... } or an error whose errorMessage names the
// VerificationErrorType (WrongBundleId, WrongProductId, InvalidReceipt).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    public sealed class ReceiptVerifierStandIn : IStudioService
    {
        readonly JObject m_Data = StandInData.Json("verifier.json");
        readonly Dictionary<string, string> m_TokenOwner = new Dictionary<string, string>();

        public string Prefix { get { return "/iap"; } }
        public string BaseSuffix { get { return ""; } }

        public HttpResponseData Handle(HttpRequestData request, string path)
        {
            string store = path.TrimStart('/');
            if (request.Method != "POST" || (store != "android" && store != "ios" && store != "amazon")) return StudioRest.Error(404, 404, "NOT_FOUND");
            JObject body = StudioRest.Body(request);
            if (body == null) return StudioRest.Error(400, 1, "Unknown", "body is not JSON");
            foreach (string field in new[] { "appId", "bundleId", "userId", "productId", "receipt" })
                if (string.IsNullOrEmpty((string)body[field])) return StudioRest.Error(400, 8, "InvalidReceipt", "missing " + field);

            var bundles = m_Data["bundle_ids"] as JObject ?? new JObject();
            string bundle = (string)bundles[store];
            if (bundle != null && bundle != (string)body["bundleId"]) return StudioRest.Error(400, 6, "WrongBundleId");
            var products = m_Data["product_ids"] as JArray;
            if (products != null && products.Count > 0 && !products.Any(p => (string)p == (string)body["productId"])) return StudioRest.Error(400, 7, "WrongProductId");
            string token = (string)body["receipt"], prefix = (string)m_Data["token_prefix"];
            if (!string.IsNullOrEmpty(prefix) && !token.StartsWith(prefix, StringComparison.Ordinal)) return StudioRest.Error(400, 8, "InvalidReceipt", "unknown purchase token");
            string owner;
            if (m_TokenOwner.TryGetValue(token, out owner) && owner != (string)body["userId"]) return StudioRest.Error(409, 8, "InvalidReceipt", "purchase token already used");
            bool first = owner == null;
            m_TokenOwner[token] = (string)body["userId"];
            return StudioRest.Ok(new JObject
            {
                { "status", "ok" }, { "verified", true }, { "store", store }, { "productId", (string)body["productId"] },
                { "userId", (string)body["userId"] }, { "firstVerification", first }, { "responseTimestamp", StudioRest.NowMs() },
            });
        }
    }
}
