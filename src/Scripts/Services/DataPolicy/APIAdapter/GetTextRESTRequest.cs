/*
 * Request body for one text entry, chosen by Language and TextKey. Validate requires both to be
 * non-empty.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
    public class GetTextRESTRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        [JsonProperty(PropertyName = "textKey")]
        public string TextKey;

        /// <summary>
        /// Set by the adapter to the header signature before the body is serialized.
        /// </summary>
        [JsonProperty(PropertyName = "hash")]
        public string Hash;

        override public bool Validate()
        {
            return base.Validate() && !string.IsNullOrEmpty(Language) && !string.IsNullOrEmpty(TextKey);
        }
    }
}
