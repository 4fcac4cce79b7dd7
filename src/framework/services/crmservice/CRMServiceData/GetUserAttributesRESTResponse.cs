/*
 * Reply holding user attributes as a dictionary, plus the string whose hash is checked against the
 * header.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;

namespace BrataRen.Framework.Services.CRMService
{
    public class GetUserAttributesRESTResponse : GGRESTBaseResponse
    {

        [JsonProperty(PropertyName = "data")]
        public Dictionary<string, object> Data;

        public override string CreateValidationString(string i_sharedS)
        {
            // A null Data counts as 0, so this never returns null. Example: 3 attributes give
            // "timestamp-3-shared".
            return new StringBuilder().Append(ResponseTimestamp).Append("-").Append(Data?.Count ?? 0).Append("-").Append(i_sharedS).ToString();
        }
    }
}
