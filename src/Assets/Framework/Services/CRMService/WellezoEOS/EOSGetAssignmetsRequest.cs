using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.CRMService.WellezoEOS.Request
{
    /// <summary>
    /// Body of the EOS "get assignments" call: the user's attributes and the experiments asked for
    /// (each a map with the key "experiment"). The name keeps the spelling its callers use.
    /// </summary>
    public class EOSGetAssignmetsRequest
    {
        [JsonProperty(PropertyName = "attributes")]
        public Dictionary<string, object> Attributes = new Dictionary<string, object>();

        [JsonProperty(PropertyName = "assignments")]
        public List<Dictionary<string, object>> Assignments = new List<Dictionary<string, object>>();
    }
}
