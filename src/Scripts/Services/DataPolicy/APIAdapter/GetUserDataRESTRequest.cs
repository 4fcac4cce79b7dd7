/*
 * Request body asking for a user's stored data. Validate adds non-empty Language and Email to the
 * base checks, and the adapter sends no body-level hash for it.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
    public class GetUserDataRESTRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        [JsonProperty(PropertyName = "email")] 
        public string Email;

        override public bool Validate()
        {
            return base.Validate() && !string.IsNullOrEmpty(Language) && !string.IsNullOrEmpty(Email);
        }
    }
}
