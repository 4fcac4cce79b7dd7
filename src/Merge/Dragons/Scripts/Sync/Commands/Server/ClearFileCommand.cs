/*
 * Sync command of type clear_file whose payload is the key-value pairs from the JSON "data"
 * property.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class ClearFileServerAction : ISyncCommand
    {
        public SyncCommandType ActionID => SyncCommandType.clear_file;

        [JsonProperty(PropertyName = "data")]
        public GGKeyValuePair[] Data { get; set; }
    }
}
