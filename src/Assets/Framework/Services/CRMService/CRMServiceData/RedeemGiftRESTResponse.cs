/*
 * Reply to a gift redemption, carrying the list of granted gifts and the string whose hash must
 * match the response header.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;

namespace BrataRen.Framework.Services.CRMService
{
    public class RedeemGiftRESTResponse : GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "gifts")]
        public List<RedeemGiftData> Gifts;

        public override string CreateValidationString(string i_sharedS)
        {
            // A null Gifts list yields a null string, which the adapter's validation treats as
            // invalid. An empty list yields "timestamp-0-shared".
            if(Gifts != null)
            {
                return new StringBuilder().Append(ResponseTimestamp).Append("-").Append(Gifts.Count).Append("-").Append(i_sharedS).ToString();
            }

            return null;
        }
    }
}
