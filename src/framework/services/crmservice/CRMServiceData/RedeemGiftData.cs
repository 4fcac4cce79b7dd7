/*
 * One gift granted by a gift redemption, with its ID, amount, product and status as JSON fields.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;
using System;

namespace BrataRen.Framework.Services.CRMService
{
    public class RedeemGiftData : IValidatable
	{
        [JsonProperty(PropertyName = "id")]
		public string ID;

        [JsonProperty(PropertyName = "amount")]
        public int Amount;

        [JsonProperty(PropertyName = "product")]
		public string Product;

        [JsonProperty(PropertyName = "status")]
		public string Status;
		
		public RedeemGiftData()
		{}

		public RedeemGiftData(String i_id, int i_amount, String i_product, String i_status)
		{
			ID = i_id;
			Amount = i_amount;
			Product = i_product;
            Status = i_status;
		}

		public bool Validate()
		{ 
			// All three strings must be non-empty and Amount must be at least 1. A zero or
			// negative amount makes the gift invalid.
			return (!String.IsNullOrEmpty(ID)) && (!String.IsNullOrEmpty(Product)) && (!String.IsNullOrEmpty(Status)) && Amount > 0;
		}
	}
}
