using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Instogram.RestApi
{
    /// <summary>
    /// Instogram: report another player.
    /// </summary>
    public class ReportUserRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "reportedUserId")]
        public string ReportedUserID;

        [JsonProperty(PropertyName = "reason")]
        public ReportReason Reason;

        [JsonProperty(PropertyName = "language")]
        public string Language;

        public override bool Validate() => base.Validate() && !string.IsNullOrEmpty(ReportedUserID) && Reason != null;
    }
}
