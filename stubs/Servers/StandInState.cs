// Part of the servers' stand-ins: what a real server keeps across the client's restarts (the CRM's handed-out gifts
// and used codes, Nakama's accounts, friends, notifications and storage, ...), one JSON file per server under the
// state folder: STANDIN_SERVERS_STATE, else a folder beside the client's save folder (persistentDataPath + "-servers").
// A server's kept members are those marked [JsonProperty] on a class marked [JsonObject(MemberSerialization.OptIn)].
using System;
using System.IO;
using Newtonsoft.Json;

namespace Stubs.Servers
{
    public static class StandInState
    {
        public static string Folder
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("STANDIN_SERVERS_STATE");
                return !string.IsNullOrEmpty(env) ? env : UnityEngine.Application.persistentDataPath.TrimEnd('/', '\\') + "-servers";
            }
        }

        static string PathOf(string name) { return Path.Combine(Folder, name + ".json"); }

        /// <summary>Puts what was kept under this name back into the server.</summary>
        public static void Load(object server, string name)
        {
            string path = PathOf(name);
            if (File.Exists(path)) JsonConvert.PopulateObject(File.ReadAllText(path), server);
        }

        /// <summary>Keeps the server's state under this name.</summary>
        public static void Save(object server, string name)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(PathOf(name), JsonConvert.SerializeObject(server));
        }
    }
}
