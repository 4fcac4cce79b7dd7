using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Sync command: patch the stored files with the given key/values without checking their versions.
    /// </summary>
    public class UnsafePatchServerAction : ISyncCommand
    {
        public SyncCommandType ActionID { get { return SyncCommandType.unsafe_patch; } }

        [JsonProperty(PropertyName = "data")]
        public GGKeyValuePair[] Data { get; set; }
    }
}
