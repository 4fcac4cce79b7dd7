using System.Text;
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Instogram.RestApi
{
    /// <summary>
    /// The player's moderation state.
    /// </summary>
    public class UserStateResponse : GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "state")]
        public string State;

        [JsonProperty(PropertyName = "incidentTag")]
        public string IncidentTag;

        [JsonProperty(PropertyName = "reason")]
        public string Reason;

        [JsonProperty(PropertyName = "expireTimestamp")]
        public long? ExpireTimestamp;

        public UserStateData ToUserStateData()
        {
            return new UserStateData { state = State, incidentTag = IncidentTag, reason = Reason, expireTimestamp = ExpireTimestamp };
        }

        public override string CreateValidationString(string i_sharedS)
        {
            return new StringBuilder().Append(ResponseTimestamp).Append("-").Append(State).Append("-").Append(i_sharedS).ToString();
        }
    }
}
