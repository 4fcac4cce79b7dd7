namespace BrataRen.Framework.Services.ABTest
{
    using Newtonsoft.Json;

    internal class NotifyStatusRequest : BaseRequest
    {
        [JsonProperty(PropertyName = "testKey")]
        public string TestKey;

        [JsonProperty(PropertyName = "testInstanceStatus")]
        public string TestInstanceStatus;

        [JsonProperty(PropertyName = "rejectReason", NullValueHandling = NullValueHandling.Ignore)]
        public string RejectReason;

        public NotifyStatusRequest(string i_appID, string i_appVersion, string i_platform, string i_userID, string i_testKey, string i_testInstanceStatus, string i_rejectReason)
            : base(i_appID, i_appVersion, i_platform, i_userID)
        {
            this.TestKey = i_testKey;
            this.TestInstanceStatus = i_testInstanceStatus;
            this.RejectReason = i_rejectReason;
        }
    }
}
