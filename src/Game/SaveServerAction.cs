/*
 * A save sync command whose payload is a key-value array, serialized as the JSON field "data".
 */
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
    public class SaveServerAction : ISyncCommand
    {
        public SaveServerAction() {}

        public SyncCommandType ActionID { get { return SyncCommandType.save; } }

        [JsonProperty(PropertyName = "data")]
        public GGKeyValuePair[] Data
        {
            get;
            set;
        }
    }
}
