using System.Collections.Generic;
using System.Text;
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.CRMService.UserSegmentation
{
    /// <summary>
    /// Answer of /v1/user-segmentation/segments: the user's segment names.
    /// </summary>
    public class FetchUserSegmentsRESTResponse : GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "segments")]
        public List<string> Segments = new List<string>();

        public override string CreateValidationString(string i_sharedS)
        {
            return new StringBuilder().Append(ResponseTimestamp).Append("-").Append(Segments?.Count ?? 0).Append("-").Append(i_sharedS).ToString();
        }
    }
}
