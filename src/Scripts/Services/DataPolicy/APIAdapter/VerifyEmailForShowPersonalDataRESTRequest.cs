/*
 * Request body that confirms a personal-data request with a code. Validate requires Language,
 * Email and EmailVerificationCode to be non-empty, on top of the base checks.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
    public class VerifyEmailForShowPersonalDataRESTRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        [JsonProperty(PropertyName = "email")] 
        public string Email;

        [JsonProperty(PropertyName = "emailVerificationCode")] 
        public string EmailVerificationCode;
        
        override public bool Validate()
        {
            return base.Validate() && !string.IsNullOrEmpty(Language) && !string.IsNullOrEmpty(Email) 
                                   && !string.IsNullOrEmpty(EmailVerificationCode);
        }
    }
}
