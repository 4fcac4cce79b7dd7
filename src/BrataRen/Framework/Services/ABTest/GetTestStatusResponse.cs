namespace BrataRen.Framework.Services.ABTest
{
    using Newtonsoft.Json;

    internal class GetTestStatusResponse : BaseResponse
    {
        [JsonProperty(PropertyName = "testKey")]
        public string TestKey;

        [JsonProperty(PropertyName = "testStatus")]
        public string TestStatus;

        public GetTestStatusResponse() { }
    }
}
