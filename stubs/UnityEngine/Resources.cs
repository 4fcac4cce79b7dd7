// Stand-in for the Unity engine's Resources: Load reads the files under src/Resources/ (found from the
// environment variable UNITY_RESOURCES_PATH, else by looking up from the program's folder). Text and
// data files come back as TextAsset; prefabs are built from their line in prefabs.txt (see Prefabs);
// art that is not there comes back as a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static string s_Root;
        static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".tsv", ".html", ".htm", ".yaml", ".md" };

        /// <summary>The folder that Load reads from; null where none was found.</summary>
        public static string RootPath
        {
            get
            {
                if (s_Root != null) return s_Root;
                string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                if (!string.IsNullOrEmpty(env)) return s_Root = env;
                for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                {
                    string candidate = Path.Combine(d.FullName, "src", "Resources");
                    if (Directory.Exists(candidate)) return s_Root = candidate;
                }
                return null;
            }
            set { s_Root = value; }
        }

        static string FindFile(string path)
        {
            if (RootPath == null) return null;
            string basePath = Path.Combine(RootPath, path.Replace('\\', '/'));
            if (File.Exists(basePath)) return basePath;
            foreach (string ext in s_TextExtensions)
                if (File.Exists(basePath + ext)) return basePath + ext;
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            bool wantsObject = systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance);
            if ((wantsObject || systemTypeInstance == typeof(Object)) && Prefabs.Has(path))
            {
                GameObject prefab = Prefabs.Load(path);
                return typeof(Component).IsAssignableFrom(systemTypeInstance) ? prefab.GetComponent(systemTypeInstance) : prefab;
            }
            string file = FindFile(path);
            if (file != null && (systemTypeInstance == typeof(Object) || systemTypeInstance.IsAssignableFrom(typeof(TextAsset))))
                return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            if (file == null && Placeholder.IsArt(systemTypeInstance))
                return Placeholder.Create(systemTypeInstance, Path.GetFileName(path));
            return null;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest(Load(path, type)); }

    }

    public class ResourceRequest : AsyncOperation
    {
        readonly Object m_Asset;
        internal ResourceRequest(Object asset) { m_Asset = asset; }
        public Object asset { get { return m_Asset; } }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return System.Text.Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }
}
