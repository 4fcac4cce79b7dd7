/*
 * Converts a CRM offer record into the game's offer model. The converting constructor copies the
 * fields, deserializes the offered items JSON, and parses a name or description given as a JSON
 * object into per-language translations. It also reads show count and cooldown from an optional
 * data JSON. The localized getters then choose a translation for the current language code, or
 * return the raw text when nothing was parsed.
 */
using BrataRen.Framework.Services.CRMService;
using BrataRen.Framework.Services.CRMService.WellezoEOS;
using I2.Loc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrataRen.MergeDragons
{
	public class MDCRMOffer
	{

        private const string DATA_JSON__COOLDOWN_AFTER_PREVIOUS = "cooldownAfterPrevious";
		private const string DATA_JSON__SHOW_COUNT = "showCount";

		public string Id;
		public string OfferType;
		public string BundleId;
		public string Name;
		public Dictionary<string, string> NameTranslations;
		public bool IsOneTime;
		public TimeSpan Duration;
		public int Price;
		public float Savings;
		public string Description;
		public Dictionary<string, string> DescriptionTranslations;
		public string ImageLink;
		public string Currency;

        public bool IsGemPurchase
        {
            get
            {
                // Exact, case-sensitive comparison, so "Gem" or "GEM" count as non-gem currencies.
                return Currency.Equals("gem");
            }
        }

        public bool HasImage
        {
            get
            {
                // Only absolute http or https links count; a relative path or any other scheme
                // makes this false even when ImageLink is set.
                return string.IsNullOrEmpty(ImageLink) == false
                    && (ImageLink.StartsWith("http://") || ImageLink.StartsWith("https://"));
            }
        }

        public List<OfferItem> OfferedItems;

		public string TimerId;

		public DateTime StartDate;
        public string LocalizedPrice;
		public double RemainingTime;

		public int ShowCount;
		public int CooldownAfterPrevious;
        /// <summary>
        /// Stays true for offers built with the parameterless constructor; the converting
        /// constructor sets it false.
        /// </summary>
        public bool IsShowed = true;

        public MDCRMOffer() {  }
		public MDCRMOffer(CRMOffer offer) 
		{
			this.Id = offer.Id;
			this.OfferType = offer.OfferType;                        
			this.BundleId = offer.BundleId;
			this.Name = offer.Name;            
			this.IsOneTime = offer.IsOneTime;
			this.Duration = offer.Duration;
            this.OfferedItems = JsonConvert.DeserializeObject<List<OfferItem>>(offer.OfferedItems);
			this.Price = offer.Price;
			this.Savings = offer.Savings;
			this.Description = offer.Description;
			this.ImageLink = offer.ImageLink;
			this.Currency = offer.Currency;
            this.IsShowed = false; 

            // A name counts as translations only when its trimmed text is wrapped in braces, e.g.
            // {"en":"Sale","de":"Angebot"} becomes a two-entry map; plain text leaves
            // NameTranslations null, so GetLocalizedName returns Name.
            string trimmedName = this.Name.Trim();
			if(trimmedName.StartsWith("{") && trimmedName.EndsWith("}"))
			{
				this.NameTranslations = JsonConvert.DeserializeObject<Dictionary<string, string>>(this.Name);
			}

			string trimmedDescription = this.Description.Trim();
			if(trimmedDescription.StartsWith("{") && trimmedDescription.EndsWith("}"))
			{
				this.DescriptionTranslations = JsonConvert.DeserializeObject<Dictionary<string, string>>(this.Description);
			}

			if(!string.IsNullOrEmpty(offer.Data))
			{
				Dictionary<string, object> data = JsonConvert.DeserializeObject<Dictionary<string, object>>(offer.Data);

				// Values pass through ToString before int.Parse, so a JSON number 3 and a string
				// "3" both give 3; a missing key gives 0, and with no Data both fields keep their
				// default 0.
				this.ShowCount = data.ContainsKey(DATA_JSON__SHOW_COUNT) ? int.Parse(data[DATA_JSON__SHOW_COUNT].ToString()) : 0;
				this.CooldownAfterPrevious = data.ContainsKey(DATA_JSON__COOLDOWN_AFTER_PREVIOUS) ? int.Parse(data[DATA_JSON__COOLDOWN_AFTER_PREVIOUS].ToString()) : 0;
			}
		}

		public string GetLocalizedName()
		{
			if(this.NameTranslations == null || this.NameTranslations.Count == 0)
			{
				return this.Name;
			}

			// Example: with keys en and de and current language fr, neither matches, so the first
			// value the dictionary enumerates is returned.
			return this.NameTranslations.ContainsKey(LocalizationManager.CurrentLanguageCode) ? this.NameTranslations[LocalizationManager.CurrentLanguageCode] : this.NameTranslations.Values.First();
		}

		public string GetLocalizedDescription()
		{
			if(this.DescriptionTranslations == null || this.DescriptionTranslations.Count == 0)
			{
				return this.Description;
			}

			return this.DescriptionTranslations.ContainsKey(LocalizationManager.CurrentLanguageCode) ? this.DescriptionTranslations[LocalizationManager.CurrentLanguageCode] : this.DescriptionTranslations.Values.First();
		}
	}
}
