using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The game's rules around CRM offers:
	/// - login days: the first start of each day counts one; it asks a loyalty offer (day count), or a
	///   welcome-back offer (days away) after an absence of WELCOME_BACK_MIN_ABSENT_DAYS days or more;
	/// - one popup per offer type per session;
	/// - an offer is no longer valid once its time ran out, once a one-time offer of its type was bought,
	///   or once the premium land it sells was bought.
	/// </summary>
	public class CRMOfferManager
	{
		public const int WELCOME_BACK_MIN_ABSENT_DAYS = 3;

		private const string PREF_LAST_LOGIN_DAY = "crm_last_login_day";
		private const string PREF_LOGIN_DAY_COUNT = "crm_login_day_count";
		private const string PREF_PURCHASED_ONE_TIME_TYPES = "crm_purchased_one_time_offer_types";
		private const string PREF_PURCHASED_PREMIUM_LANDS = "crm_purchased_premium_land_offers";

		private static CRMOfferManager _instance;

		public static CRMOfferManager Instance
		{
			get { return _instance ?? (_instance = new CRMOfferManager()); }
		}

		private readonly HashSet<string> _popupTypesShownThisSession = new HashSet<string>();

		public void UpdateLoginCounter()
		{
			DateTime today = DateTime.UtcNow.Date;
			long lastTicks;
			bool hasLast = long.TryParse(PlayerPrefs.GetString(PREF_LAST_LOGIN_DAY, null), out lastTicks);
			DateTime lastDay = hasLast ? new DateTime(lastTicks, DateTimeKind.Utc) : DateTime.MinValue;
			if (hasLast && lastDay >= today)
			{
				return;
			}

			int dayCount = PlayerPrefs.GetInt(PREF_LOGIN_DAY_COUNT, 0) + 1;
			PlayerPrefs.SetInt(PREF_LOGIN_DAY_COUNT, dayCount);
			PlayerPrefs.SetString(PREF_LAST_LOGIN_DAY, today.Ticks.ToString());
			PlayerPrefs.Save();

			int absentDays = hasLast ? (int)(today - lastDay).TotalDays : 0;
			if (absentDays >= WELCOME_BACK_MIN_ABSENT_DAYS)
			{
				GGCRMOfferHelper.RequestWelcomeBackOffer(absentDays.ToString());
			}
			else
			{
				GGCRMOfferHelper.RequestLoyaltyOffer(dayCount.ToString());
			}
		}

		/// <summary>
		/// True when no popup of this offer type was shown in this session; the caller then shows it.
		/// </summary>
		public bool CanShowPopup(string offerType)
		{
			return _popupTypesShownThisSession.Add(offerType ?? string.Empty);
		}

		public bool IsValidOffer(MDCRMOffer offer)
		{
			if (offer == null || string.IsNullOrEmpty(offer.Id))
			{
				return false;
			}
			if (!offer.IsOneTime && offer.StartDate != default(DateTime) && offer.Duration > TimeSpan.Zero
			    && DateTime.UtcNow > offer.StartDate + offer.Duration)
			{
				return false;
			}
			if (offer.IsOneTime && ReadSet(PREF_PURCHASED_ONE_TIME_TYPES).Contains(offer.OfferType ?? string.Empty))
			{
				return false;
			}
			return string.IsNullOrEmpty(offer.BundleId) || !ReadSet(PREF_PURCHASED_PREMIUM_LANDS).Contains(offer.BundleId);
		}

		public void OnPurchaseCRMOffer(MDCRMOffer offer)
		{
			if (offer != null && offer.IsOneTime)
			{
				AddToSet(PREF_PURCHASED_ONE_TIME_TYPES, offer.OfferType ?? string.Empty);
			}
		}

		public void OnPurchasePremiumLandOffer(string unityID)
		{
			if (!string.IsNullOrEmpty(unityID))
			{
				AddToSet(PREF_PURCHASED_PREMIUM_LANDS, unityID);
			}
		}

		private static HashSet<string> ReadSet(string key)
		{
			string json = PlayerPrefs.GetString(key, null);
			return string.IsNullOrEmpty(json) ? new HashSet<string>() : new HashSet<string>(JsonConvert.DeserializeObject<List<string>>(json));
		}

		private static void AddToSet(string key, string value)
		{
			HashSet<string> set = ReadSet(key);
			if (set.Add(value))
			{
				PlayerPrefs.SetString(key, JsonConvert.SerializeObject(new List<string>(set)));
				PlayerPrefs.Save();
			}
		}
	}
}
