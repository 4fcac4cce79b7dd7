/*
 * Reply carrying all texts of one language. LanguageText keeps the raw JSON value, and two lazy
 * properties derive from it: a dictionary parsed from its text, and the text itself.
 * CreateValidationString signs that text together with the timestamp and the secret, although the
 * adapter skips validation for this reply.
 */
using System.Collections.Generic;
using System.Text;
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
    public class GetLanguageContentRESTResponse : GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        [JsonProperty(PropertyName = "languageText")]
        public object LanguageText;

        private Dictionary<string, string> _languageTextDict;

        /// <summary>
        /// Parsed from LanguageText's text on first read and reused afterwards. It stays null while
        /// LanguageText is null, and a later change to LanguageText does not refresh it.
        /// </summary>
        public Dictionary<string, string> LanguageTextDict
        {
            get
            {
                if (LanguageText != null && _languageTextDict == null)
                {
                    _languageTextDict =
                        JsonConvert.DeserializeObject<Dictionary<string, string>>(LanguageText.ToString());
                }

                return _languageTextDict;
            }
        }

        private string _languageTextStr;

        public string LanguageTextStr
        {
            get
            {
                // Unlike the dictionary, this is recomputed for as long as the cached text is
                // empty.
                if (LanguageText != null && string.IsNullOrEmpty(_languageTextStr))
                {
                    _languageTextStr = LanguageText.ToString();
                }

                return _languageTextStr;
            }
        }

        /// <summary>
        /// The string is the text, the timestamp and the secret, each joined by '-'; for example,
        /// '{...}-100-' followed by the secret.
        /// </summary>
        override public string CreateValidationString(string i_sharedS)
        {
            StringBuilder stringToHash = new StringBuilder();
            stringToHash.Append(LanguageTextStr)
                .Append("-").Append(ResponseTimestamp)
                .Append("-").Append(i_sharedS);

            return stringToHash.ToString();
        }

        override public bool Validate()
        {
            return base.Validate() && LanguageText != null;
        }
    }
}
