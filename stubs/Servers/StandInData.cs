// Part of the servers' stand-ins: finds and reads their data files (codes, gifts, A/B tests, texts, settings),
// which live beside the sources in stubs/Servers/Data/ (or the folder named by STANDIN_SERVERS_DATA), found by
// looking up from the program's folder as the Resources stand-in finds src/Resources.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    public static class StandInData
    {
        static string s_Root;

        /// <summary>The data folder; null where none was found.</summary>
        public static string RootPath
        {
            get
            {
                if (s_Root != null) return s_Root;
                string env = Environment.GetEnvironmentVariable("STANDIN_SERVERS_DATA");
                if (!string.IsNullOrEmpty(env)) return s_Root = env;
                for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                {
                    string candidate = Path.Combine(d.FullName, "stubs", "Servers", "Data");
                    if (Directory.Exists(candidate)) return s_Root = candidate;
                }
                return null;
            }
            set { s_Root = value; }
        }

        /// <summary>Full path of a data file (relative to the data folder), or null where it is not there.</summary>
        public static string PathOf(string relative)
        {
            if (RootPath == null) return null;
            string path = Path.GetFullPath(Path.Combine(RootPath, relative));
            if (!path.StartsWith(Path.GetFullPath(RootPath), StringComparison.Ordinal)) return null;
            return File.Exists(path) || Directory.Exists(path) ? path : null;
        }

        /// <summary>A JSON data file as an object; an empty object where the file is not there.</summary>
        public static JObject Json(string relative)
        {
            string path = PathOf(relative);
            return path == null ? new JObject() : Parse(File.ReadAllText(path)) as JObject ?? new JObject();
        }

        /// <summary>JSON text as a token, strings kept as sent (no date conversion).</summary>
        public static JToken Parse(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                JToken token = JToken.Load(reader);
                while (reader.Read()) { if (reader.TokenType != JsonToken.Comment) throw new JsonReaderException("Additional text after JSON"); }
                return token;
            }
        }
    }
}
