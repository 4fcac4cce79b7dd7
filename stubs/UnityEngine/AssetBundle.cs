// Stand-in for the Unity engine's AssetBundle and Caching. A bundle here is a zip archive whose entries are
// its assets: text and data files (TextAsset), and prefabs.txt with prefab lines as in Resources (see
// Prefabs). Art that is not there is a blank placeholder, as from Resources. Bundles are downloaded with
// UnityWebRequestAssetBundle (real HTTP); Caching keeps versioned downloads under temporaryCachePath.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        readonly Dictionary<string, byte[]> m_Files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, string[]> m_Prefabs = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Reads the bundle's bytes; null where they are not a bundle, as Unity's.</summary>
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var bundle = new AssetBundle();
            try
            {
                using var zip = new ZipArchive(new MemoryStream(binary ?? new byte[0]), ZipArchiveMode.Read);
                foreach (ZipArchiveEntry e in zip.Entries)
                {
                    if (e.FullName.EndsWith("/")) continue;
                    using var data = new MemoryStream();
                    using (Stream s = e.Open()) s.CopyTo(data);
                    if (e.Name.Equals(Prefabs.ListFile, StringComparison.OrdinalIgnoreCase))
                        foreach (var p in Prefabs.Parse(System.Text.Encoding.UTF8.GetString(data.ToArray()).Split('\n'))) bundle.m_Prefabs[p.Key] = p.Value;
                    else bundle.m_Files[e.FullName] = data.ToArray();
                }
            }
            catch (InvalidDataException) { Debug.LogError("AssetBundle: the data is not an asset bundle"); return null; }
            s_Loaded.Add(bundle);
            return bundle;
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(LoadFromFile(path)); }
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            AssetBundle bundle = LoadFromMemory(File.ReadAllBytes(path));
            if (bundle != null) bundle.name = Path.GetFileNameWithoutExtension(path);
            return bundle;
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (AssetBundle b in s_Loaded.ToArray()) b.Unload(unloadAllObjects); }


        string FindFile(string name)
        {
            return m_Files.Keys.FirstOrDefault(k => k.Equals(name, StringComparison.OrdinalIgnoreCase)
                || Path.ChangeExtension(k, null).Equals(name, StringComparison.OrdinalIgnoreCase)
                || Path.GetFileNameWithoutExtension(k).Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public Object LoadAsset(string name, Type type)
        {
            if (m_Destroyed) return null;
            if (m_Assets.TryGetValue(name + "|" + type.FullName, out Object cached) && cached != null) return cached;
            Object asset = null;
            if ((type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) && Prefabs.FindLine(m_Prefabs, name) != null)
            {
                GameObject prefab = Prefabs.Build(name, m_Prefabs);
                asset = typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
            }
            else if (FindFile(name) is string file && (type == typeof(Object) || type.IsAssignableFrom(typeof(TextAsset))))
                asset = new TextAsset(m_Files[file]) { name = Path.GetFileNameWithoutExtension(file) };
            else if (Placeholder.IsArt(type))
                asset = Placeholder.Create(type, Path.GetFileName(name));
            if (asset != null) m_Assets[name + "|" + type.FullName] = asset;
            return asset;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object o in m_Assets.Values) DestroyImmediate(o);
            m_Assets.Clear();
            s_Loaded.Remove(this);
            m_Destroyed = true;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; }
        public AssetBundle assetBundle { get; }
    }

    public static class Caching
    {
        /// <summary>The folder that versioned bundle downloads are kept in.</summary>
        public static string CachePath { get { return Path.Combine(Application.temporaryCachePath, "UnityCache"); } }

        public static bool ClearCache()
        {
            if (Directory.Exists(CachePath)) Directory.Delete(CachePath, true);
            return true;
        }
        internal static string FileFor(string url, uint version)
        {
            byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(url));
            return Path.Combine(CachePath, Convert.ToHexString(hash, 0, 8) + "_" + version + ".bundle");
        }
    }
}

namespace UnityEngine.Networking
{
    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) { return GetAssetBundle(uri, 0u); }
        public static UnityWebRequest GetAssetBundle(string uri, uint crc) { return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, null), null); }
        /// <summary>A versioned download: kept in Caching's folder, and read from there when already kept.</summary>
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
        {
            string file = Caching.FileFor(uri, version);
            if (File.Exists(file)) return new UnityWebRequest(new Uri(Path.GetFullPath(file)).AbsoluteUri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, null), null);
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, file), null);
        }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        readonly string m_Url, m_CacheFile;
        AssetBundle m_Bundle;
        internal DownloadHandlerAssetBundle(string url, string cacheFile) { m_Url = url; m_CacheFile = cacheFile; }
        internal override void Receive(byte[] data)
        {
            base.Receive(data);
            if (m_CacheFile == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(m_CacheFile));
            File.WriteAllBytes(m_CacheFile, data);
        }
        public AssetBundle assetBundle
        {
            get
            {
                if (m_Bundle == null && data != null)
                {
                    m_Bundle = AssetBundle.LoadFromMemory(data);
                    if (m_Bundle != null) m_Bundle.name = Path.GetFileNameWithoutExtension(new Uri(m_Url).AbsolutePath);
                }
                return m_Bundle;
            }
        }
        public static AssetBundle GetContent(UnityWebRequest www) { return (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle; }
    }
}
