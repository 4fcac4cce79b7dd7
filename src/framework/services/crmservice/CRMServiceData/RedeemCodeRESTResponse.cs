/*
 * Reply to a promo-code redemption. It is valid only with a complete redeemed-code object, and its
 * header is derived from that object's fields.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;
using System.Text;

namespace BrataRen.Framework.Services.CRMService
{
    public class RedeemCodeRESTResponse : GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "code")]
        public RedeemedCodeData RedeemedCode;

        public override bool Validate()
        {
            return base.Validate() && RedeemedCode != null && RedeemedCode.Validate();
        }

        /// <summary>
        /// Reads RedeemedCode without a null check. The adapter calls Validate first, and Validate
        /// fails when RedeemedCode is null. Fields join in the order: timestamp, amount, app ID,
        /// platform, product, code, shared value.
        /// </summary>
        public override string CreateValidationString(string i_sharedS)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ResponseTimestamp).Append("-")
                .Append(RedeemedCode.Amount).Append("-")
                .Append(RedeemedCode.AppID).Append("-")
                .Append(RedeemedCode.Platform).Append("-")
                .Append(RedeemedCode.Product).Append("-")
                .Append(RedeemedCode.Code).Append("-")
                .Append(i_sharedS);

            return sb.ToString();
        }
    }
}
