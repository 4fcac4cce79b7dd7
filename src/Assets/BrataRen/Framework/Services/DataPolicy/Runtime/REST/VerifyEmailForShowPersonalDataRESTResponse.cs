/*
 * Holds the userdata map read from the JSON userdata property of a REST response. Validate checks
 * that the map contains the six fields it needs, and CreateValidationString joins those fields
 * with the response timestamp and a shared string.
 */
#region Using Directives

using System.Collections.Generic;
using System.Text;

using Newtonsoft.Json;

using BrataRen.Framework.Core;

#endregion
namespace BrataRen.Framework.Services.DataPolicy
{
    public class VerifyEmailForShowPersonalDataRESTResponse : GGRESTBaseResponse
    {
        #region Public Variables

        [JsonProperty(PropertyName = "userdata")]
        public Dictionary<string, object> userdata;

        #endregion
        
        /// <summary>
        /// Joins the values in fixed order with hyphens. For example, appId a, appVersion 1.0,
        /// language en, platform p, timestamp 100, sdkVersion 2, userId u and shared string s give
        /// a-1.0-en-p-100-2-u-s. A null or empty map returns null, and a missing key throws
        /// KeyNotFoundException.
        /// </summary>
        public override string CreateValidationString(string i_sharedS)
        {
            if (userdata != null && userdata.Count > 0)
            {
                StringBuilder l_sb = new StringBuilder();
                l_sb.Append(userdata["appId"]).Append("-")
                    .Append(userdata["appVersion"]).Append("-")
                    .Append(userdata["language"]).Append("-")
                    .Append(userdata["platform"]).Append("-")
                    .Append(ResponseTimestamp).Append("-")
                    .Append(userdata["sdkVersion"]).Append("-")
                    .Append(userdata["userId"]).Append("-")
                    .Append(i_sharedS);

                return l_sb.ToString();
            }

            return null;
        }

        /// <summary>
        /// Checks for exactly the six keys CreateValidationString indexes, so a map that passes
        /// cannot make it throw for a missing key.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate() && userdata != null && userdata.Count > 0 &&
                   userdata.ContainsKey("appId") &&
                   userdata.ContainsKey("appVersion") &&
                   userdata.ContainsKey("language") &&
                   userdata.ContainsKey("platform") &&
                   userdata.ContainsKey("sdkVersion") &&
                   userdata.ContainsKey("userId");
        }
    }
}
