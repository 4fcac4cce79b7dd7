namespace BrataRen.Framework.Services.ABTest
{
    using Newtonsoft.Json;

    internal class RegisterResponse : BaseResponse
    {
        [JsonProperty(PropertyName = "testData")]
        public ABTestInstanceData TestData;

        public RegisterResponse() { }
    }
}
