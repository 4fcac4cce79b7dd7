namespace BrataRen.Framework.Services.ABTest
{
    using Newtonsoft.Json;

    internal class NotifyStatusResponse : BaseResponse
    {
        [JsonProperty(PropertyName = "testKey")]
        public string TestKey;

        [JsonProperty(PropertyName = "testInstanceStatus")]
        public string TestInstanceStatus;

        public NotifyStatusResponse() { }
    }
}
