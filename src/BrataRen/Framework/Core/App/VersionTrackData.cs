/*
 * Tracked version state: the list of VersionChangeRecord entries, the last tracked version and
 * build number, and a current index. Attributes fix the JSON names, and ToLogString serializes all
 * of it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.Framework.Core.App
{
    public class VersionTrackData
    {
        [JsonProperty(PropertyName = "versionChangeHistory")]
        public List<VersionChangeRecord> VersionChangeHistory;

        [JsonProperty(PropertyName = "lastTrackedVersion")]
        public string LastTrackedVersion;

        [JsonProperty(PropertyName = "lastTrackedBuildNumber")]
        public int LastTrackedBuildNumber;

        [JsonProperty(PropertyName = "currentIndex")]
        public int CurrentIndex;

        public string ToLogString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
