// Stand-in for the asset CDN (cdn.example) that AssetMap and the bundle downloader read:
//   GET /{platform}/version/{appVersion}  -> the asset map version for that app version, as plain text: the entry of
//                                            Data/cdn/versions.json for the platform and app version (or "*"), else
//                                            the highest numbered version folder under Data/cdn/{platform}/
//   GET /{platform}/{version}/{file}      -> that file under Data/cdn/ (assetmap_a.json, bundles), 404 when absent
//   GET /{platform}/{bundle}              -> a bundle: the file, or a folder of its assets sent as a zip (see AssetBundle)
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Stubs.Servers
{
    public sealed class CdnStandIn : IStudioService
    {
        public string Prefix { get { return "/cdn"; } }
        public string BaseSuffix { get { return ""; } }

        public HttpResponseData Handle(HttpRequestData request, string path)
        {
            if (request.Method != "GET" && request.Method != "HEAD") return StudioRest.Error(405, 405, "METHOD_NOT_ALLOWED");
            string[] parts = path.Trim('/').Split('/');
            if (parts.Length == 3 && parts[1] == "version")
            {
                long version = VersionFor(parts[0], parts[2]);
                return version < 0 ? HttpResponseData.Text(404, "no asset map", "text/plain") : HttpResponseData.Text(200, version.ToString(), "text/plain");
            }
            if (parts.Length < 2 || parts.Any(p => p.Length == 0 || p == "." || p == "..")) return HttpResponseData.Text(404, "not found", "text/plain");
            string file = StandInData.PathOf(Path.Combine("cdn", Path.Combine(parts)));
            if (file != null && Directory.Exists(file)) return HttpResponseData.Bytes(200, ZipOf(file), "application/octet-stream");
            if (file == null || !File.Exists(file)) return HttpResponseData.Text(404, "not found", "text/plain");
            string type = file.EndsWith(".json", StringComparison.OrdinalIgnoreCase) ? "application/json" : "application/octet-stream";
            return HttpResponseData.Bytes(200, File.ReadAllBytes(file), type);
        }

        static byte[] ZipOf(string folder)
        {
            var data = new MemoryStream();
            using (var zip = new System.IO.Compression.ZipArchive(data, System.IO.Compression.ZipArchiveMode.Create, true))
                foreach (string f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                    using (Stream s = zip.CreateEntry(Path.GetRelativePath(folder, f).Replace('\\', '/')).Open()) s.Write(File.ReadAllBytes(f));
            return data.ToArray();
        }

        static long VersionFor(string platform, string appVersion)
        {
            var versions = StandInData.Json(Path.Combine("cdn", "versions.json"))[platform] as JObject;
            JToken mapped = versions == null ? null : versions[appVersion] ?? versions["*"];
            if (mapped != null) return (long)mapped;
            string folder = StandInData.PathOf(Path.Combine("cdn", platform));
            if (folder == null || !Directory.Exists(folder)) return -1;
            long best = -1;
            foreach (string dir in Directory.GetDirectories(folder))
            {
                long v;
                if (long.TryParse(Path.GetFileName(dir), out v) && v > best) best = v;
            }
            return best;
        }
    }
}
