/*
 * Request body for fetching every text of one language. Validate also requires a non-empty
 * Language.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
    public class GetLanguageContentRESTRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        /// <summary>
        /// Filled by the adapter with the request signature just before sending.
        /// </summary>
        [JsonProperty(PropertyName = "hash")]
        public string Hash;

        override public bool Validate()
        {
            return base.Validate() && !string.IsNullOrEmpty(Language);
        }
    }
}
