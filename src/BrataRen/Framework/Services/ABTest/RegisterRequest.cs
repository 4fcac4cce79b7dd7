namespace BrataRen.Framework.Services.ABTest
{
    using Newtonsoft.Json;

    internal class RegisterRequest : BaseRequest
    {
        [JsonProperty(PropertyName = "userType")]
        public string UserType;

        public RegisterRequest(string i_appID, string i_appVersion, string i_platform, string i_userID, string i_userType)
            : base(i_appID, i_appVersion, i_platform, i_userID)
        {
            this.UserType = i_userType;
        }
    }
}
