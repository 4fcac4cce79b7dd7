/*
 * Builds the attribute map sent with a CRM offer request and passes it to the offer service under
 * one of five experiment names. Each public Request method first seeds a dictionary with its own
 * trigger attributes. It then lets addPayload append the shared player attributes, such as dragon
 * power, payer status, spend, user id, app version, gem count and account age in days. Finally it
 * calls RequestOffer with a flag that is false only for the level-complete request. All values are
 * read from live player state at call time, so the payload reflects the moment of the request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public static class GGCRMOfferHelper
    {
        /// <summary>
        /// Experiment names passed as the first RequestOffer argument, one for each trigger method
        /// below.
        /// </summary>
        public const string EXPERIMENT__DRAGON_POWER = "md_dragon_power_offer";
        public const string EXPERIMENT__LEVEL_COMPLETE = "md_level_complete_offer";
        public const string EXPERIMENT__LOYALTY = "md_loyalty_offer";
        public const string EXPERIMENT__WELCOME_BACK = "md_welcome_back_offer";
        public const string EXPERIMENT__CAMP_ENTRY = "md_camp_entry_offer";

        /// <summary>
        /// Attribute keys; the trigger-specific keys (completed level, day counts, premium land
        /// purchases) never coincide with the eight shared keys that addPayload adds.
        /// </summary>
        private const string ATTRIBUTE_KEY__DRAGON_POWER = "request.custom.dragon_power";
        private const string ATTRIBUTE_KEY__COMPLETED_LEVEL = "request.custom.completed_level";
        private const string ATTRIBUTE_KEY__DAY_COUNT = "request.custom.day_count";
        private const string ATTRIBUTE_KEY__ABSENT_DAY_COUNT = "request.custom.absent_day_count";
        private const string ATTRIBUTE_KEY__DID_PURCHASE_PL1 = "request.custom.did_purchase_pl1";
        private const string ATTRIBUTE_KEY__DID_PURCHASE_PL2 = "request.custom.did_purchase_pl2";
        private const string ATTRIBUTE_KEY__DID_PURCHASE_PL3 = "request.custom.did_purchase_pl3";
        private const string ATTRIBUTE_KEY__PAYER_USER = "request.custom.is_payer_user";
        private const string ATTRIBUTE_KEY__DOLLARS_SPENT = "request.custom.dollars_spent";
        private const string ATTRIBUTE_KEY__MOST_RECENT_SPEND = "request.custom.most_recent_spend";
        private const string ATTRIBUTE_KEY__SERVOGRAM_ID = "request.custom.servogram-id";
        private const string ATTRIBUTE_KEY__APP_VERSION = "request.client.appversion";
        private const string ATTRIBUTE_KEY__GEM_COUNT = "request.custom.gem_count";
        private const string ATTRIBUTE_KEY__USER_AGE = "request.custom.user_age";

        /// <summary>
        /// Appends the eight shared attributes with Dictionary.Add, so the map must not already
        /// hold any of these keys or Add throws ArgumentException; callers therefore put only their
        /// trigger-specific keys in before calling it.
        /// </summary>
        private static void addPayload(Dictionary<string, object> i_eventDataMap)
        {
            if (i_eventDataMap == null)
            {
                i_eventDataMap = new Dictionary<string, object>();
            }

            // total dragon power everywhere
            i_eventDataMap.Add(ATTRIBUTE_KEY__DRAGON_POWER, DrawnObject.TotalDragonPower);

            // is payer user
            i_eventDataMap.Add(ATTRIBUTE_KEY__PAYER_USER, isPayerUser());

            // dollars spent
            i_eventDataMap.Add(ATTRIBUTE_KEY__DOLLARS_SPENT, InnerMetrics.DollarsSpentVerified);

            // days since most recent spend (-1 in case player never spent anything)
            i_eventDataMap.Add(ATTRIBUTE_KEY__MOST_RECENT_SPEND, getMostRecentSpend());

            // servogram id
            i_eventDataMap.Add(ATTRIBUTE_KEY__SERVOGRAM_ID, GGServices.GetUserService().GetUserID());

            // app version
            i_eventDataMap.Add(ATTRIBUTE_KEY__APP_VERSION, Application.version);

            // gem count
            i_eventDataMap.Add(ATTRIBUTE_KEY__GEM_COUNT, Currencies.GetCurrencyAmount(CurrencyID.Premium));

            // days since start session
            i_eventDataMap.Add(ATTRIBUTE_KEY__USER_AGE, getDaysPassed());
        }

        public static void RequestDragonPowerOffer()
        {
            var eventDataMap = new Dictionary<string, object>();
            addPayload(eventDataMap);

            // The third RequestOffer argument is true for every trigger here except level
            // completion.
            var is_power_up_offer = true;

            GGServices.GetCRMOfferService().RequestOffer(
                EXPERIMENT__DRAGON_POWER,
                eventDataMap,
                is_power_up_offer);
        }

        public static void RequestCampEntryOffer()
        {
            // Reports, as three booleans, which of the three premium lands the player has bought.
            var eventDataMap = new Dictionary<string, object>
            {
                { ATTRIBUTE_KEY__DID_PURCHASE_PL1, ShopSaveManager.DidPurchasePremiumLand },
                { ATTRIBUTE_KEY__DID_PURCHASE_PL2, ShopSaveManager.DidPurchasePremiumLand2 },
                { ATTRIBUTE_KEY__DID_PURCHASE_PL3, ShopSaveManager.DidPurchasePremiumLand3 }
            };

            addPayload(eventDataMap);

            var is_power_up_offer = true;

            GGServices.GetCRMOfferService().RequestOffer(
                EXPERIMENT__CAMP_ENTRY,
                eventDataMap,
                is_power_up_offer);
        }

        /// <summary>
        /// completedLevel, like the counts in the loyalty and welcome-back requests, is sent as the
        /// caller's string without conversion.
        /// </summary>
        public static void RequestLevelCompletedOffer(string completedLevel)
        {
            var eventDataMap = new Dictionary<string, object>
            {
                { ATTRIBUTE_KEY__COMPLETED_LEVEL, completedLevel }
            };

            addPayload(eventDataMap);

            var is_power_up_offer = false;

            GGServices.GetCRMOfferService().RequestOffer(
                EXPERIMENT__LEVEL_COMPLETE,
                eventDataMap,
                is_power_up_offer);
        }

        /// <summary>
        /// The login count is sent under the day_count key, not a login key.
        /// </summary>
        public static void RequestLoyaltyOffer(string currentLoginCount)
        {
            var eventDataMap = new Dictionary<string, object>
            {
                { ATTRIBUTE_KEY__DAY_COUNT, currentLoginCount }
            };

            addPayload(eventDataMap);

            var is_power_up_offer = true;

            GGServices.GetCRMOfferService().RequestOffer(
                EXPERIMENT__LOYALTY,
                eventDataMap,
                is_power_up_offer);
        }

        public static void RequestWelcomeBackOffer(string currentDayCount)
        {
            var eventDataMap = new Dictionary<string, object>
            {
                { ATTRIBUTE_KEY__ABSENT_DAY_COUNT, currentDayCount },
            };

            addPayload(eventDataMap);

            var is_power_up_offer = true;

            GGServices.GetCRMOfferService().RequestOffer(
                EXPERIMENT__WELCOME_BACK,
                eventDataMap,
                is_power_up_offer);
        }

        /// <summary>
        /// A player counts as a payer if any gems were purchased or any purchase was made; the same
        /// expression is evaluated once for the log line and once for the result.
        /// </summary>
        private static bool isPayerUser()
        {
            Debug.Log("[WellezoCRMServiceForOffer] Is payer user: " + (InnerMetrics.GemsPurchased > 0 || InnerMetrics.NumPurchasesMade > 0));
            return InnerMetrics.GemsPurchased > 0 || InnerMetrics.NumPurchasesMade > 0;
        }

        /// <summary>
        /// Returns whole days since the last recorded spend, or -1 if none is recorded. The
        /// timestamp difference is treated as seconds and the day count truncated, so a gap of
        /// 200000 seconds is about 2.31 days and returns 2.
        /// </summary>
        private static int getMostRecentSpend()
        {
            if (InnerMetrics.MostRecentSpend == null)
            {
                return -1;
            }

            return (int)new TimeSpan(0, 0, (int)(TimeStamp.Current - InnerMetrics.MostRecentSpend)).TotalDays;
        }

        /// <summary>
        /// Uses the same conversion as getMostRecentSpend but returns 0 when no first session is
        /// recorded, so a player with no first session and one in their first day both send 0.
        /// </summary>
        private static int getDaysPassed()
        {
            if (InnerMetrics.FirstSession == null)
            {
                return 0;
            }

            return (int)new TimeSpan(0, 0, (int)(TimeStamp.Current - InnerMetrics.FirstSession)).TotalDays;
        }
    }
}
