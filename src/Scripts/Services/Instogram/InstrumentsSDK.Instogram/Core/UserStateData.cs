using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Instogram
{
    /// <summary>
    /// The player's moderation state as Instogram reports it: state ("OK", "REPORTED", "BANNED"),
    /// the incident tag, the reason and, for a temporary ban, when it ends (epoch seconds).
    /// </summary>
    public class UserStateData
    {
        public const string STATE_OK = "OK";
        public const string STATE_REPORTED = "REPORTED";
        public const string STATE_BANNED = "BANNED";

        [JsonProperty(PropertyName = "state")]
        public string state;

        [JsonProperty(PropertyName = "incidentTag")]
        public string incidentTag;

        [JsonProperty(PropertyName = "reason")]
        public string reason;

        [JsonProperty(PropertyName = "expireTimestamp")]
        public long? expireTimestamp;

        [JsonProperty(PropertyName = "informed")]
        public bool informed;

        public bool IsBanned()
        {
            return state == STATE_BANNED;
        }

        public bool IsReported()
        {
            return state == STATE_REPORTED;
        }

        /// <summary>A ban with no end time is permanent.</summary>
        public bool IsBannedPermanently()
        {
            return IsBanned() && expireTimestamp == null;
        }
    }
}
