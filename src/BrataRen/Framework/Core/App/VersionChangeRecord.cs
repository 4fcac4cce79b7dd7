/*
 * One entry in a version change history: its index, the action taken, a timestamp, and the version
 * and build number before and after the change. The JSON property names are fixed by attributes.
 * ToLogString returns the whole record as a JSON string.
 */
using Newtonsoft.Json;

namespace BrataRen.Framework.Core.App
{
    public class VersionChangeRecord
    {
        [JsonProperty(PropertyName = "index")] public int Index;
        [JsonProperty(PropertyName = "action")] public EnumAction Action;
        [JsonProperty(PropertyName = "timestamp")] public string Timestamp;
        [JsonProperty(PropertyName = "fromVersion")] public string FromVersion;
        [JsonProperty(PropertyName = "fromBuildNumber")] public int FromBuildNumber;
        [JsonProperty(PropertyName = "toVersion")] public string ToVersion;
        [JsonProperty(PropertyName = "toBuildNumber")] public int ToBuildNumber;

        public string ToLogString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
