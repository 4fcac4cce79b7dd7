/*
 * JSON request body for accepting consent; it is valid only when the base checks pass and both
 * language and locale are non-empty.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy {
  public class AcceptConsentRESTRequest : GGRESTBaseRequest {

    [JsonProperty(PropertyName = "language")]
    public string Language;
    [JsonProperty(PropertyName = "locale")]
    public string Locale;

    public override bool Validate() {
      return base.Validate()
        && !string.IsNullOrEmpty(Language)
        && !string.IsNullOrEmpty(Locale);
    }
  }
}
