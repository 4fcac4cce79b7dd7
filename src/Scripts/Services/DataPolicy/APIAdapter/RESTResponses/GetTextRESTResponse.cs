/*
 * Reply holding one text entry. Validate requires Language, TextKey and TextValue, and
 * CreateValidationString signs them for the adapter's signature check.
 */
using System.Text;
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
    public class GetTextRESTResponse : GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        [JsonProperty(PropertyName = "textKey")]
        public string TextKey;

        [JsonProperty(PropertyName = "textValue")]
        public string TextValue;

        /// <summary>
        /// Order must match the server's: Language, TextKey, TextValue, timestamp, secret. For
        /// example, 'en-title-Hello-100-' followed by the secret.
        /// </summary>
        override public string CreateValidationString(string i_sharedS)
        {
            StringBuilder stringToHash = new StringBuilder();
            stringToHash.Append(Language)
                .Append("-").Append(TextKey)
                .Append("-").Append(TextValue)
                .Append("-").Append(ResponseTimestamp)
                .Append("-").Append(i_sharedS);

            return stringToHash.ToString();
        }

        override public bool Validate()
        {
            return base.Validate() && !string.IsNullOrEmpty(Language) && !string.IsNullOrEmpty(TextKey) &&
                   !string.IsNullOrEmpty(TextValue);
        }
    }
}
