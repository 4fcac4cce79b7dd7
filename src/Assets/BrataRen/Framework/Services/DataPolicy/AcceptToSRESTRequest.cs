/*
 * JSON request body with one language field; it is valid when the base checks pass and language is
 * non-empty.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy {
  public class AcceptToSRESTRequest : GGRESTBaseRequest {

    [JsonProperty(PropertyName = "language")]
    public string Language;

    public override bool Validate() {
      return base.Validate()
        && !string.IsNullOrEmpty(Language);
    }
  }
}
