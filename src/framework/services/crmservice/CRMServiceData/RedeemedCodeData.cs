/*
 * Redeemed promo code returned by the server, with its code value, amount, product, app ID and
 * platform. Its fields feed the response's validation string.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;
using System;

namespace BrataRen.Framework.Services.CRMService
{
    public class RedeemedCodeData : IValidatable
	{
        [JsonProperty(PropertyName = "value")]
		public string Code;

        [JsonProperty(PropertyName = "amount")]
        public int Amount;

        [JsonProperty(PropertyName = "product")]
		public string Product;

        [JsonProperty(PropertyName = "appId")]
		public string AppID;

        [JsonProperty(PropertyName = "platform")]
		public string Platform;
		
		public RedeemedCodeData()
		{}

		public RedeemedCodeData(String i_code, int i_amount, String i_product, String i_appID, String i_platform)
		{
			Code = i_code;
			Amount = i_amount;
			Product = i_product;
			AppID = i_appID;
			Platform = i_platform;
		}

		/// <summary>
		/// Every string field must be non-empty and Amount must be at least 1. The response's
		/// Validate depends on this.
		/// </summary>
		public bool Validate()
		{ 
			return (!String.IsNullOrEmpty(Code)) && (!String.IsNullOrEmpty(Product)) && (!String.IsNullOrEmpty(AppID)) && (!String.IsNullOrEmpty(Platform)) && Amount > 0;
		}
	}
}
