/*
 * Response carrying userdata. Validate confirms the base rules and six keys, and
 * CreateValidationString joins those values with ResponseTimestamp and i_sharedS using hyphens.
 */
using System.Collections.Generic;
using System.Text;
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
  public class DenyConsentRESTResponse : GGRESTBaseResponse
  {

    [JsonProperty(PropertyName = "userdata")]
    public Dictionary<string, object> userdata;

    public override string CreateValidationString(string i_sharedS)
    {
      if (userdata != null && userdata.Count > 0)
      {
        StringBuilder s = new StringBuilder();
        // Each value is appended through its ToString. An absent key throws, so this depends on
        // Validate having succeeded; a present key with a null value contributes an empty segment.
        s.Append(userdata["appId"]).Append("-")
          .Append(userdata["appVersion"]).Append("-")
          .Append(userdata["language"]).Append("-")
          .Append(userdata["platform"]).Append("-")
          .Append(ResponseTimestamp).Append("-")
          .Append(userdata["sdkVersion"]).Append("-")
          .Append(userdata["userId"]).Append("-")
          .Append(i_sharedS);
        return s.ToString();
      }
      else
      {
        // No userdata, or an empty map, gives null.
        return null;
      }
    }

    public override bool Validate()
    {
      // Validation checks that each key is present but not its type or content.
      return base.Validate()
        && userdata != null
        && userdata.Count > 0
        && userdata.ContainsKey("appId")
        && userdata.ContainsKey("appVersion")
        && userdata.ContainsKey("language")
        && userdata.ContainsKey("platform")
        && userdata.ContainsKey("sdkVersion")
        && userdata.ContainsKey("userId");
    }
  }
}
