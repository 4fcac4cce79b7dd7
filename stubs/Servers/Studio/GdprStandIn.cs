// Stand-in for the studio's data-policy (GDPR) service (gdpr-api.service.example/v2), as
// BrataRenGDPRClientAPIAdapter calls it: POST /accept (terms of service), /consent/accept, /consent/deny,
// /personal-data/show (asks for the player's data by e-mail: a verification code is "sent", i.e. kept and
// logged), /personal-data/verify-email, /personal-data/delete, /get-user-data, /get-text and
// /get-language-content (texts from Data/gdpr.json). Each request's "header" is checked against the hash of its
// fields and the secret in gdpr.json (the game's Context "GDPRClientService"/"HashSecretCode"); each answer's
// "header" is computed the way the response classes' CreateValidationString rebuild it.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class GdprStandIn : IStudioService
    {
        class Player
        {
            public bool TosAccepted;
            public long TosAcceptedAt, ConsentAt;
            public string Consent = "unknown", Locale, Email, PendingCode;
            public bool EmailIsVerified, DeletionRequested;
        }

        readonly JObject m_Data = StandInData.Json("gdpr.json");
        [JsonProperty] readonly Dictionary<string, Player> m_Players = new Dictionary<string, Player>();
        readonly Random m_Random = new Random();

        public string Prefix { get { return "/gdpr"; } }
        public string BaseSuffix { get { return "/v2"; } }
        public string SharedSecret { get { return (string)m_Data["shared_secret"] ?? ""; } }

        /// <summary>The verification code last "e-mailed" to an address (what a player would read in the mail).</summary>
        public string VerificationCodeSentTo(string email)
        {
            foreach (Player p in m_Players.Values) if (p.Email == email && p.PendingCode != null) return p.PendingCode;
            return null;
        }

        public HttpResponseData Handle(HttpRequestData request, string path)
        {
            if (request.Method != "POST") return StudioRest.Error(405, 405, "METHOD_NOT_ALLOWED");
            if (!path.StartsWith("/v2/", StringComparison.Ordinal)) return StudioRest.Error(404, 404, "NOT_FOUND");
            path = path.Substring(3);
            JObject body = StudioRest.Body(request);
            string missing = StudioRest.MissingBaseField(body);
            if (missing == null && string.IsNullOrEmpty((string)body["language"])) missing = "language";
            if (missing != null) return StudioRest.Error(400, 1000, "INVALID_REQUEST", "missing " + missing);
            string expected = StudioRest.HeaderHash(SharedSecret, (string)body["appId"], (string)body["appVersion"], (string)body["language"],
                (string)body["platform"], (string)body["requestTimestamp"], (string)body["sdkVersion"], (string)body["userId"]);
            if ((string)body["header"] != expected) return StudioRest.Error(401, 1010, "INVALID_HEADER");

            Player player;
            string userId = (string)body["userId"];
            if (!m_Players.TryGetValue(userId, out player)) m_Players[userId] = player = new Player();
            long now = StudioRest.NowMs();
            string email = (string)body["email"];
            switch (path)
            {
                case "/accept":
                    player.TosAccepted = true;
                    player.TosAcceptedAt = now;
                    return UserData(body, player);
                case "/consent/accept":
                case "/consent/deny":
                    if (string.IsNullOrEmpty((string)body["locale"])) return StudioRest.Error(400, 1000, "INVALID_REQUEST", "missing locale");
                    player.Consent = path == "/consent/accept" ? "accepted" : "denied";
                    player.ConsentAt = now;
                    player.Locale = (string)body["locale"];
                    return UserData(body, player);
                case "/personal-data/show":
                    if (!ValidEmail(email)) return StudioRest.Error(400, 1011, "INVALID_EMAIL");
                    if (player.Email != email) player.EmailIsVerified = false;
                    player.Email = email;
                    if (!player.EmailIsVerified)
                    {
                        player.PendingCode = m_Random.Next(100000, 1000000).ToString();
                        Console.WriteLine("[GDPR stand-in] verification code for " + email + ": " + player.PendingCode);
                    }
                    return UserData(body, player);
                case "/personal-data/verify-email":
                    if (player.Email == null || player.Email != email) return StudioRest.Error(404, 1012, "EMAIL_NOT_REQUESTED");
                    if (player.PendingCode == null || (string)body["emailVerificationCode"] != player.PendingCode) return StudioRest.Error(403, 1013, "INVALID_VERIFICATION_CODE");
                    player.EmailIsVerified = true;
                    player.PendingCode = null;
                    return UserData(body, player);
                case "/get-user-data":
                    if (!string.IsNullOrEmpty(email) && player.Email != null && player.Email != email) return StudioRest.Error(403, 1014, "EMAIL_MISMATCH");
                    return UserData(body, player);
                case "/personal-data/delete":
                    // The game asks by its user id alone (its delete dialogs ask for no e-mail).
                    var deleted = new Player { Email = email ?? player.Email, DeletionRequested = true };
                    m_Players[userId] = deleted;
                    return UserData(body, deleted);
                case "/get-text": return GetText(body);
                case "/get-language-content": return GetLanguageContent(body);
                default: return StudioRest.Error(404, 404, "NOT_FOUND");
            }
        }

        static bool ValidEmail(string email)
        {
            int at = email == null ? -1 : email.IndexOf('@');
            return at > 0 && email.IndexOf('.', at) > at + 1 && !email.EndsWith(".");
        }

        HttpResponseData UserData(JObject body, Player player)
        {
            long ts = StudioRest.NowMs();
            var userdata = new JObject
            {
                { "appId", (string)body["appId"] }, { "appVersion", (string)body["appVersion"] }, { "language", (string)body["language"] },
                { "platform", (string)body["platform"] }, { "sdkVersion", (string)body["sdkVersion"] }, { "userId", (string)body["userId"] },
                { "tosAccepted", player.TosAccepted }, { "tosAcceptedAt", player.TosAcceptedAt },
                { "consent", player.Consent }, { "consentAt", player.ConsentAt }, { "locale", player.Locale },
                { "email", player.Email }, { "emailIsVerified", player.EmailIsVerified }, { "deletionRequested", player.DeletionRequested },
            };
            string header = StudioRest.HeaderHash(SharedSecret, (string)body["appId"], (string)body["appVersion"], (string)body["language"],
                (string)body["platform"], ts, (string)body["sdkVersion"], (string)body["userId"]);
            return StudioRest.Ok(new JObject { { "responseTimestamp", ts }, { "status", "ok" }, { "userdata", userdata }, { "header", header } });
        }

        JObject TextsOf(string language)
        {
            var texts = m_Data["texts"] as JObject ?? new JObject();
            return texts[language] as JObject ?? texts[language.Split('-', '_')[0].ToLowerInvariant()] as JObject ?? texts["en"] as JObject;
        }

        HttpResponseData GetText(JObject body)
        {
            string language = (string)body["language"], key = (string)body["textKey"];
            if (string.IsNullOrEmpty(key)) return StudioRest.Error(400, 1000, "INVALID_REQUEST", "missing textKey");
            JObject texts = TextsOf(language);
            string value = texts == null ? null : (string)texts[key];
            if (value == null) return StudioRest.Error(404, 1020, "TEXT_NOT_FOUND");
            long ts = StudioRest.NowMs();
            return StudioRest.Ok(new JObject
            {
                { "responseTimestamp", ts }, { "status", "ok" }, { "language", language }, { "textKey", key }, { "textValue", value },
                { "header", StudioRest.HeaderHash(SharedSecret, language, key, value, ts) },
            });
        }

        HttpResponseData GetLanguageContent(JObject body)
        {
            string language = (string)body["language"];
            JObject texts = TextsOf(language);
            if (texts == null) return StudioRest.Error(404, 1021, "LANGUAGE_NOT_FOUND");
            long ts = StudioRest.NowMs();
            // GetLanguageContentRESTResponse hashes LanguageText.ToString(), the parsed object's indented text.
            string textForHash = JToken.Parse(texts.ToString(Formatting.None)).ToString();
            return StudioRest.Ok(new JObject
            {
                { "responseTimestamp", ts }, { "status", "ok" }, { "language", language }, { "languageText", texts.DeepClone() },
                { "header", StudioRest.HeaderHash(SharedSecret, textForHash, ts) },
            });
        }
    }
}
