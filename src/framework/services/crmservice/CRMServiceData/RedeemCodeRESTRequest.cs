/*
 * Promo-code redemption request. The code is sent as JSON "value", and Validate also requires the
 * code to be non-empty.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.CRMService
{
    public class RedeemCodeRESTRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "value")]
		public string Code;

        public override bool Validate()
        {
            return base.Validate() && !string.IsNullOrEmpty(Code);
        }
    }
}
