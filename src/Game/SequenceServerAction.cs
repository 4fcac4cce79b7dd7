/*
 * A sequence sync command that bundles other sync commands in a string-keyed dictionary,
 * serialized as the JSON field "items".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
    public class SequenceServerAction : ISyncCommand
    {
        public SequenceServerAction() {}

        public SyncCommandType ActionID { get { return SyncCommandType.sequence; } }

        [JsonProperty(PropertyName = "items")]
        public Dictionary<string, ISyncCommand> Items
        {
            get;
            set;
        }
    }
}
