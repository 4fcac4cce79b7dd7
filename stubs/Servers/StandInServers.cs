// Starts the servers' stand-ins (the Nakama server and the studio's REST services; GameSparks answers in process)
// on 127.0.0.1, on free ports, and names their base URLs and secrets, both as properties and as the environment
// variables (MD_*_URL, ...) through which the game's code is pointed at them. For examples/Play and the tests.
using System;
using System.Collections.Generic;

namespace Stubs.Servers
{
    public sealed class StandInServerSet : IDisposable
    {
        public NakamaStandInServer Nakama { get; private set; }
        public StudioStandInServer Studio { get; private set; }

        internal StandInServerSet(NakamaStandInServer nakama, StudioStandInServer studio)
        {
            Nakama = nakama;
            Studio = studio;
        }

        public string NakamaHost { get { return Nakama.Host; } }
        public int NakamaPort { get { return Nakama.Port; } }
        public string NakamaUrl { get { return Nakama.BaseUrl; } }
        public string NakamaServerKey { get { return Nakama.ServerKey; } }
        public string CrmUrl { get { return Studio.UrlOf(Studio.Crm); } }
        /// <summary>The studio's shared secret of the CRM and moderation answers (the game's ("ctx/common", "shared_s")).</summary>
        public string SharedSecret { get { return Studio.Crm.SharedSecret; } }
        public string GdprUrl { get { return Studio.UrlOf(Studio.Gdpr); } }
        public string GdprSecret { get { return Studio.Gdpr.SharedSecret; } }
        public string OfacUrl { get { return Studio.UrlOf(Studio.Ofac); } }
        public string ZidUrl { get { return Studio.UrlOf(Studio.Zid); } }
        public string AbTestUrl { get { return Studio.UrlOf(Studio.AbTests); } }
        public string VerifierUrl { get { return Studio.UrlOf(Studio.Verifier); } }
        public string ModerationUrl { get { return Studio.UrlOf(Studio.Moderation); } }
        public string EosUrl { get { return Studio.UrlOf(Studio.Eos); } }
        public string CdnUrl { get { return Studio.UrlOf(Studio.Cdn); } }
        public string FacebookGraphUrl { get { return Studio.UrlOf(Studio.FacebookGraph); } }

        /// <summary>The settings that point the game at the stand-ins, by environment variable name. Each MD_*_URL is
        /// the base URL that stands for the https://....example address in the code, which appends its own paths;
        /// the secrets go into the game's Context through ContextInitializer.Initialize.</summary>
        public Dictionary<string, string> Settings
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "MD_NAKAMA_URL", NakamaUrl }, { "MD_NAKAMA_SERVER_KEY", NakamaServerKey },
                    { "MD_CRM_URL", CrmUrl }, { "MD_SHARED_SECRET", SharedSecret },
                    { "MD_GDPR_URL", GdprUrl }, { "MD_GDPR_SECRET", GdprSecret },
                    { "MD_OFAC_URL", OfacUrl }, { "MD_ZID_URL", ZidUrl }, { "MD_ABTEST_URL", AbTestUrl },
                    { "MD_IAP_VERIFIER_URL", VerifierUrl }, { "MD_MODERATION_URL", ModerationUrl },
                    { "MD_EOS_URL", EosUrl }, { "MD_CDN_URL", CdnUrl }, { "MD_FACEBOOK_GRAPH_URL", FacebookGraphUrl },
                };
            }
        }

        /// <summary>Sets the environment variables of Settings in this process.</summary>
        public void ExportEnvironment()
        {
            foreach (KeyValuePair<string, string> kv in Settings) Environment.SetEnvironmentVariable(kv.Key, kv.Value);
        }

        public void Dispose()
        {
            Nakama.Dispose();
            Studio.Dispose();
        }
    }

    public static class StandInServers
    {
        /// <summary>Starts every server stand-in on a free port of 127.0.0.1 and, unless told not to, exports their
        /// settings as environment variables of this process.</summary>
        public static StandInServerSet StartAll(bool exportEnvironment = true)
        {
            var set = new StandInServerSet(new NakamaStandInServer().Start(), new StudioStandInServer().Start());
            if (exportEnvironment) set.ExportEnvironment();
            return set;
        }
    }
}
