// Stand-in for the Unity engine's PlayerPrefs: key/value settings kept in a JSON file under
// Application.persistentDataPath, written on every change. Safe to call from the threads that the stand-ins'
// network answers come back on.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object s_Lock = new object();
        static ConcurrentDictionary<string, object> s_Values;
        static string s_LoadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static ConcurrentDictionary<string, object> Values
        {
            get
            {
                lock (s_Lock)
                {
                    if (s_Values == null || s_LoadedFrom != FilePath)
                    {
                        s_LoadedFrom = FilePath;
                        s_Values = new ConcurrentDictionary<string, object>(File.Exists(s_LoadedFrom)
                            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(s_LoadedFrom)) ?? new Dictionary<string, object>()
                            : new Dictionary<string, object>());
                    }
                    return s_Values;
                }
            }
        }

        static void Put(string key, object value) { Values[key] = value; Save(); }

        public static void SetInt(string key, int value) { Put(key, value); }
        public static void SetFloat(string key, float value) { Put(key, value); }
        public static void SetString(string key, string value) { Put(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && (v is long || v is int) ? System.Convert.ToInt32(v) : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && (v is double || v is float) ? System.Convert.ToSingle(v) : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        // Unity never answers null: a null default comes back as "".
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue ?? ""; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.TryRemove(key, out _)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            lock (s_Lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
            }
        }
    }
}
