namespace BrataRen.Framework.Services.ABTest
{
    using Newtonsoft.Json;

    internal class GetTestStatusRequest : BaseRequest
    {
        [JsonProperty(PropertyName = "testKey")]
        public string TestKey;

        public GetTestStatusRequest(string i_appID, string i_appVersion, string i_platform, string i_userID, string i_testKey)
            : base(i_appID, i_appVersion, i_platform, i_userID)
        {
            this.TestKey = i_testKey;
        }
    }
}
